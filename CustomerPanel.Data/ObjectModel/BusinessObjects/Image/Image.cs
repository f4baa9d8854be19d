/*
 * Image bytes together with their extension, size and last-modification time. The time is kept in
 * an ImageLastMod, so it can be read either exactly or truncated to whole seconds.
 */
using System;

namespace CustomerPanel.Data.ObjectModel.BusinessObjects.Image
{
    public class Image
    {
        private readonly ImageLastMod _imageLastMod;

        public Image(byte[] data, string extension, int size, DateTime lastMod)
        {
            Data = data;
            Extension = extension;
            Size = size;
            _imageLastMod = new ImageLastMod(lastMod);
        }

        public DateTime LastMod => _imageLastMod.Value;
        public DateTime LastModWithoutMiliseconds => _imageLastMod.ValueWithoutMiliSeconds;
        public int Size { get; }
        public string Extension { get; }
        public byte[] Data { get; }
    }
}
