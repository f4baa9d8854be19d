/*
 * Static helpers for controllers. Two parsers turn delimited strings into Feature and
 * ItemsComplaint lists. ResizePicture scales an uploaded image with a fallback picture. Uncompress
 * unpacks a GZip byte array.
 */
namespace CustomerPanel.Infrastructure
{
    using CustomerPanel.Data.Helpers;
    using CustomerPanel.Data.Model;

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Web;
    using Drawing = System.Drawing;

    public class Helper
    {
        public static List<Feature> CreateFeatureList(string data)
        {
            var result = new List<Feature>();
            // Null or empty input gives an empty list rather than null.
            if (string.IsNullOrEmpty(data))
            {
                return result;
            }
            // Entries are split on ';' and then on the first ':' only, so "3:red;7:a:b;junk" gives
            // (3,"red") and (7,"a:b") and drops "junk".
            var separatedFeatures = data.Split(';')
                                        .Select(item => item.Split(new[] { ':' }, 2))
                                        .Where(elements => elements.Length == 2);
            foreach (var separatedFeature in separatedFeatures)
            {
                int featureId;
                // A non-numeric id is not rejected: a failed TryParse leaves 0, so "x:red" becomes
                // class 0.
                int.TryParse(separatedFeature[0], out featureId);
                result.Add(new Feature { PTE_ClassId = featureId, PTE_Value = separatedFeature[1] });
            }
            return result;
        }

        /// <summary>
        /// Wraps the raw string as one feature of featureClassId.
        /// </summary>
        public static List<Feature> CreateFeatureList(int featureClassId, string feature)
        {
            return new List<Feature> { new Feature { PTE_ClassId = featureClassId, PTE_Value = feature } };
        }

        public static List<ItemsComplaint> CreateItemsComplaintList(string data)
        {
            var result = new List<ItemsComplaint>();
            if (string.IsNullOrEmpty(data))
            {
                return result;
            }
            // Entries are split on ',' and parsed as itemId:docId:no triplets. Entries with fewer
            // than three parts are dropped. Because of the split limit, "1:2:3:4" keeps "3:4" as
            // the third part.
            var separatedItems = data.Split(',').Select(item => item.Split(new[] { ':' }, 3)).Where(elements => elements.Length == 3);
            foreach (var separatedItem in separatedItems)
            {
                int itemId;
                // Each failed TryParse stores 0, so "1:2:3:4" becomes item 1, document 2, number
                // 0.
                int.TryParse(separatedItem[0], out itemId);
                int docId;
                int.TryParse(separatedItem[1], out docId);
                int no;
                int.TryParse(separatedItem[2], out no);
                result.Add(new ItemsComplaint { CPT_ItemId = itemId, CPT_SourceDocumentId = docId, CPT_No = no });
            }
            return result;
        }

        public static Drawing.Bitmap ResizePicture(Stream imageStream, int width, int height)
        {
            try
            {
                // Any failure from here on, such as a stream that is not an image, falls through
                // to the placeholder branch in the catch block.
                var loadedImage = new Drawing.Bitmap(imageStream);

                // The original is returned unscaled only when both sides are strictly smaller than
                // the target. A 100x300 image against 200x200 still gets resized.
                if ((loadedImage.Width < width) && (loadedImage.Height < height))
                    return loadedImage;

                decimal resizeFactor;
                int resizedImageWidth, resizedImageHeight;
                // The longer side is fitted to its target and the other side keeps the aspect
                // ratio. Example: 800x600 into 200x200 gives factor 0.25 and 200x150. A square
                // image takes the height branch.
                if (loadedImage.Width > loadedImage.Height)
                {
                    resizeFactor = (decimal)width / loadedImage.Width;
                    resizedImageWidth = width;
                    resizedImageHeight = (int)(loadedImage.Height * resizeFactor);
                }
                else
                {
                    resizeFactor = (decimal)height / loadedImage.Height;
                    resizedImageHeight = height;
                    resizedImageWidth = (int)(loadedImage.Width * resizeFactor);
                }

                var resizedImage = new Drawing.Bitmap(resizedImageWidth, resizedImageHeight);
                var graphics = Drawing.Graphics.FromImage(resizedImage);
                graphics.InterpolationMode = Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                // The background is painted white first, so transparent pixels in the source come
                // out white.
                graphics.FillRectangle(
                                     Drawing.Brushes.White,
                                     0,
                                     0,
                                     resizedImageWidth,
                                     resizedImageHeight);
                graphics.DrawImage(loadedImage, 0, 0, resizedImageWidth, resizedImageHeight);
                graphics.Dispose();
                loadedImage.Dispose();
                return resizedImage;
            }
            catch (Exception)
            {
                // The fallback needs HttpContext.Current to map the app-relative path, so it only
                // works inside a web request. Unlike the main branch, it stretches the placeholder
                // to exactly width x height.
                Drawing.Image loadedImage = Drawing.Image.FromFile(HttpContext.Current.Server.MapPath("~/Content/Images/nophoto.jpg"));
                var image = new Drawing.Bitmap(width, height);
                var graphics = Drawing.Graphics.FromImage(image);
                graphics.InterpolationMode = Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.FillRectangle(Drawing.Brushes.White, 0, 0, width, height);
                graphics.DrawImage(loadedImage, 0, 0, width, height);
                graphics.Dispose();
                loadedImage.Dispose();
                return image;
            }
        }

        /// <summary>
        /// The input must be a GZip stream. Invalid data makes the GZipStream read throw.
        /// </summary>
        public static byte[] Uncompress(byte[] gzip)
        {
            using (var stream = new System.IO.Compression.GZipStream(new MemoryStream(gzip), System.IO.Compression.CompressionMode.Decompress))
            {
                const int size = 4096;
                var buffer = new byte[size];
                using (var output = new MemoryStream())
                {
                    int count;
                    do
                    {
                        // The stream is read in 4096-byte chunks until Read returns 0, so any size
                        // of decompressed output is collected.
                        count = stream.Read(buffer, 0, size);
                        if (count > 0)
                        {
                            output.Write(buffer, 0, count);
                        }
                    }
                    while (count > 0);
                    return output.ToArray();
                }
            }
        }
    }
}
