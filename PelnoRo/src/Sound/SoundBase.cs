/*
 * A serializable, cloneable description of one sound: its source path, its duration and a parent
 * id that stays -1 unless set. Subclasses override GetVOType and GetTypeName to change what
 * SoundType and TypeName report.
 */
using System;

namespace PelnoRo.Sound
{
    [Serializable]
    public class SoundBase : ICloneable
    {
        public long ParentVOId = -1;
        public string SourcePath;
        public double SourceDuration;
        public object Clone()
        {
            // MemberwiseClone makes a shallow copy, and every field here is a long, a string or a
            // double, so the clone and the original share no mutable state.
            return this.MemberwiseClone();
        }

        public SoundType SoundType
        {
            get
            {
                return GetVOType();
            }
        }
        protected virtual SoundType GetVOType()
        {
            return SoundType.SoundBase;
        }
        public string TypeName
        {
            get
            {
                return GetTypeName();
            }
        }
        protected virtual string GetTypeName()
        {
            return Properties.Resources.Sound;
        }
    }
}
