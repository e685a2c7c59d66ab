using System.Collections.Generic;

namespace BBGamesRecorderCore
{
  /// <summary>
  /// The list of known games that the program ships as GamesList.xml (XmlSerializer).
  /// </summary>
  public class BBGamesList
  {
    public List<BBGameInfo> Games { get; set; }
  }

  /// <summary>
  /// A game is known by one of its executable names and, when patterns are given, a window name
  /// matching one of them (case-insensitive regular expressions).
  /// </summary>
  public class BBGameInfo
  {
    public string Name { get; set; }

    [System.Xml.Serialization.XmlArrayItem("ExeName")]
    public List<string> ExeNames { get; set; }

    [System.Xml.Serialization.XmlArrayItem("GameNamePattern")]
    public List<string> GameNamePatterns { get; set; }
  }
}
