/*
 * Holds a label, description and bitmap for a schema entry; GetSchema builds one in a single step,
 * loading the bitmap from a resource embedded in the assembly of a given type.
 */
using System.Windows.Media.Imaging;
using System.IO;
using System;

namespace Modules.Core
{
    public class CableSchemaDescription
    {
        private string label;
        private string description;
        private BitmapImage image;

        public string Label 
        {
            get { return label; }
            set { label = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public BitmapImage Image
        {
            get { return image; }
            set { image = value; }
        }

        /// <summary>
        /// Looks up the manifest resource named after the type's namespace, a dot and imagePath,
        /// e.g. namespace A.B and path x.png give A.B.x.png; returns null if no such resource
        /// exists.
        /// </summary>
        protected static BitmapImage GetImage(Type type, string imagePath)
        {
            using (Stream imageStreamSource = type.Assembly.GetManifestResourceStream(type.Namespace + "." + imagePath)) 
            {
                if (imageStreamSource != null)
                {
                    BitmapImage img = new BitmapImage();
                    img.BeginInit();
                    // OnLoad makes EndInit read the whole stream now, so the image stays usable
                    // after the using block disposes the stream.
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    img.StreamSource = imageStreamSource;
                    img.EndInit();
                    return img;
                }
            }
            return null;
        }

        public static CableSchemaDescription GetSchema(Type type, string imagePath, string label, string description)
        {
            var image = GetImage(type, imagePath);
            CableSchemaDescription res = new CableSchemaDescription()
            {
                Description = description,
                Label = label,
                Image = image
            };
            return res;
        }
    }
}
