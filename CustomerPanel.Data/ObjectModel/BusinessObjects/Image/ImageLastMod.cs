/*
 * Holds a modification timestamp and can give it back truncated to whole seconds.
 */
using System;

namespace CustomerPanel.Data.ObjectModel.BusinessObjects.Image
{
    public class ImageLastMod
    {
        public ImageLastMod(DateTime lastMod)
        {
            Value = lastMod;
        }

        /// <summary>
        /// Rebuilt from its date and time parts with Kind kept, so 10:15:30.789 becomes
        /// 10:15:30.000 and any finer ticks are dropped as well.
        /// </summary>
        public DateTime ValueWithoutMiliSeconds => new DateTime(
            Value.Year,
            Value.Month,
            Value.Day,
            Value.Hour,
            Value.Minute,
            Value.Second,
            Value.Kind);

        public DateTime Value { get; }
    }
}
