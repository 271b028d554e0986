/*
 * Maps device versions to WPF pack URIs of images in the assemblies of the clients that support
 * them. RegisterClient fills a static cache with one entry per supported device, using the
 * client's declared image name when there is one; GetImagePath serves cached paths and, for
 * entries without one, probes images named after the device and stores the result. Unregistered
 * devices get the no-image path.
 */
using System;
using System.Collections.Generic;
using Communication.Core;
using System.Windows.Media.Imaging;

namespace Modules.Core
{
    #region ImageDescription
    /// <summary>
    /// Per-device cache entry; ImagePath is empty until a path is known and is then filled in by
    /// the probing below.
    /// </summary>
    class ImageDescription
    {
        public string AssemblyName { get; set; }
        public string ImagePath { get; set; }
    }
    #endregion

    public static class ImageResolver
    {
        #region const
        private const string NoImagePath = "pack://application:,,,/Modules.Core;component/images/NoImage.png";
        private const string ImagePath = "pack://application:,,,/{0};component/images/{1}.jpg";
        #endregion

        #region private
        /// <summary>
        /// Shared static cache; a later registration of the same device version replaces its entry.
        /// </summary>
        static Dictionary<DeviceVersion, ImageDescription> pathsCache = new Dictionary<DeviceVersion, ImageDescription>();
        #endregion

        #region public members
        /// <summary>
        /// method for POS communicator modules to register their devices for providing images
        /// </summary>
        /// <param name="client">POSClient</param>
        public static void RegisterClient(POSClient client)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            DeviceVersion[] deviceVersions = client.GetSupportedDevices();
            Dictionary<DeviceVersion, string> images = client.GetDevicesImages();
            string assemblyName = client.GetType().Assembly.GetName().Name;
            foreach (DeviceVersion version in deviceVersions)
            {
                string imageName;
                if (!images.TryGetValue(version, out imageName))
                {
                    // No declared image: ImagePath stays empty so GetImagePath will probe by
                    // device name later.
                    pathsCache[version] = new ImageDescription() { AssemblyName = assemblyName, ImagePath = string.Empty };
                }
                else
                {
                    pathsCache[version] = new ImageDescription() { AssemblyName = assemblyName, ImagePath = string.Format(ImagePath, assemblyName, imageName) };
                }
            }
        }
        #endregion

        #region private functions
        private static object TryFindImage(ImageDescription imageDescription, DeviceVersion deviceVersion)
        {
            object res;

            // Spaces are removed from the device name, then the name with major and minor version
            // appended is tried before the bare name, e.g. name Dev A with major 1 and minor 2
            // tries DevA12.jpg, then DevA.jpg.
            String name = deviceVersion.Name.Replace(" ", "");
            res = TryFindImage(imageDescription, String.Format(ImageResolver.ImagePath, imageDescription.AssemblyName, name + deviceVersion.MajorVersion + deviceVersion.MinorVersion));
            if (res == null)
            {
                res = TryFindImage(imageDescription, String.Format(ImageResolver.ImagePath, imageDescription.AssemblyName, name));
            }
            if (res == null)
            {
                res = ImageResolver.NoImagePath;
                // Storing the no-image path stops later calls from probing again for this device.
                imageDescription.ImagePath = ImageResolver.NoImagePath;
            }
            return res;
        }

        private static BitmapFrame TryFindImage(ImageDescription imageDescription, string path)
        {
            try
            {
                // Loading the frame proves the resource exists; on success the path is cached in
                // the entry, and any failure returns null.
                BitmapFrame res = BitmapFrame.Create(new Uri(path));
                imageDescription.ImagePath = path;
                return res;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region internal
        /// <summary>
        /// initial method for selecting one of registered images.
        /// </summary>
        /// <param name="deviceVersion">Needed device</param>
        public static object GetImagePath(DeviceVersion deviceVersion)
        {
            if (deviceVersion == null)
            {
                throw new ArgumentNullException("deviceVersion");
            }
            ImageDescription imageDescription;
            if (!pathsCache.TryGetValue(deviceVersion, out imageDescription))
            {
                return ImageResolver.NoImagePath;
            }
            // A non-empty path, declared or found by an earlier probe, is returned without loading
            // anything.
            if (!String.IsNullOrEmpty(imageDescription.ImagePath))
            {
                return imageDescription.ImagePath;
            }
            return TryFindImage(imageDescription, deviceVersion);
        }
        #endregion

    }
}
