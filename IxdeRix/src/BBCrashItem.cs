/*
 * Builds an item from an existing state-details object by copying, through reflection, every
 * public field and property value of the source's runtime type onto itself. A null source leaves
 * all members at their defaults.
 */
using BBGamesRecorderCore;
using Newtonsoft.Json;
using System;

namespace IxdeRix
{
    public class BBCrashItem : BBGamesRecorderStateDetails
    {
        public Guid Id { get; set; }
        public BBGamesRecorderState State { get; set; }
        public BBGamesRecorderError Error { get; set; }
        public string Version { get; set; }
        public DateTime Time { get; set; }

        public BBCrashItem(BBGamesRecorderStateDetails copy)
        {
            if (copy != null)
            {
                var type = copy.GetType();

                foreach (var field in type.GetFields())
                {
                    field.SetValue(this, field.GetValue(copy));
                }

                foreach (var prop in type.GetProperties())
                {
                    prop.SetValue(this, prop.GetValue(copy));
                }
            }
        }
    }
}
