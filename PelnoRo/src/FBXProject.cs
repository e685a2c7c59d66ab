using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using BBLogLibraryCore;

namespace PelnoRo
{
    /// <summary>
    /// An editor project: a folder under the projects folder that holds the project file
    /// (*.fbxprj, XML), a link to (or copy of) its source video and the editor engine's folder.
    /// The project file stores the path of the output video the project renders to.
    /// </summary>
    public class FBXProject
    {
        public const string ProjectExtension = ".fbxprj";
        const string EditorFolderName = "Editor";

        /// <summary>
        /// Output video of the project.
        /// </summary>
        public string OutFilePath { get; set; }

        /// <summary>
        /// Path of the project file; the folder that holds it is the project's root.
        /// </summary>
        [XmlIgnore]
        public string ProjectPath { get; private set; }

        [XmlIgnore]
        public string RootPath { get { return Path.GetDirectoryName(ProjectPath); } }

        /// <summary>
        /// Folder of the editor engine's state.
        /// </summary>
        [XmlIgnore]
        public string EditorFolderPath { get { return Path.Combine(RootPath, EditorFolderName); } }

        /// <summary>
        /// Creates the project folder, its editor folder and the project file.
        /// </summary>
        public static FBXProject Create(string projectPath, string outFilePath)
        {
            FBXProject project = new FBXProject() { ProjectPath = projectPath, OutFilePath = outFilePath };
            Directory.CreateDirectory(project.EditorFolderPath);
            project.Save();
            return project;
        }

        /// <summary>
        /// Reads a project file; null when it cannot be read.
        /// </summary>
        public static FBXProject Load(string path)
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, path = {0}", path);
            try
            {
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    FBXProject project = new XmlSerializer(typeof(FBXProject)).Deserialize(stream) as FBXProject;
                    project.ProjectPath = Path.GetFullPath(path);
                    BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
                    return project;
                }
            }
            catch (Exception e)
            {
                BBLog.Error(MethodBase.GetCurrentMethod(), "Failed loading project");
                BBLog.Exception(MethodBase.GetCurrentMethod(), e);
            }
            return null;
        }

        public void Save()
        {
            BBLog.Info(MethodBase.GetCurrentMethod(), "Enter, path = {0}", ProjectPath);
            using (FileStream stream = new FileStream(ProjectPath, FileMode.Create, FileAccess.Write))
            {
                new XmlSerializer(typeof(FBXProject)).Serialize(stream, this);
            }
            BBLog.Info(MethodBase.GetCurrentMethod(), "Exit");
        }
    }
}
