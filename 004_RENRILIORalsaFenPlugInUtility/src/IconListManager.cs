using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.IO;
namespace RENRILIO.RalsaFen.PlugInUtility
{
    /// <summary>
    /// Helper class for loading icons into an ImageList
    /// </summary>
    public class IconListManager 
    {
        // Private delegate for cross-thread calls.
        private delegate int AddIconDelegate(string strPath);

        /// <summary>
        /// Contructor
        /// </summary>
        public IconListManager()
        {
            _imageList.ColorDepth = ColorDepth.Depth32Bit;
            _imageList.TransparentColor = Color.Transparent;
        }

        /// <summary>
        /// Returns the underlying image list
        /// </summary>
        /// <returns></returns>
        public ImageList GetImageList()
        {
            return _imageList;
        }

        /// <summary>
        /// sets the owner control - used for multi-threaded operations
        /// </summary>
        /// <param name="control"></param>
        public void SetImageListOwner(Control control)
        {
            _owner = control;
        }

        /// <summary>
        /// Add any extension to the extension cache
        /// </summary>
        /// <param name="Extension">Extension Such as TXT</param>
        /// <param name="ImageListPosition"></param>
        private void AddExtension(string Extension,int ImageListPosition)
        {
            _extensionList.Add(Extension,ImageListPosition);
        }

        /// <summary>
        /// Main function that processes Folders vs Files
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns></returns>
        public int AddIcon(string strPath)
        {
			
            //this function may be called from another thread - must switch to the
            //the thread that created this object when accessing the controls as 
            //controls are not thread safe in .Net winform
            if(_owner != null && _owner.InvokeRequired)
            {
                AddIconDelegate callback = new AddIconDelegate(AddIcon);
                return (int) _owner.Invoke(callback, new object[]{strPath});
            }

            // Throws for a path that does not exist.
            FileAttributes attributes = System.IO.File.GetAttributes(strPath);
            if((attributes & FileAttributes.Directory) > 0)
            {
                // All Directories are identical - just use the same icon for all
                if(_nFolderIconIndex == -1)
                {
                    int imageListPosition = _imageList.Images.Count;
                    // Two images are added, small then large. The folder index refers to the small
                    // one and the next slot holds the large one.
                    using (Icon small_icon = ShellInterop.Win32.GetSystemDirectoryIcon(false))
                    using (Icon large_icon = ShellInterop.Win32.GetSystemDirectoryIcon(true))
                    {
                        if (small_icon == null || large_icon == null)
                        {
                            return -1;
                        }

                        _imageList.Images.Add((Icon)small_icon.Clone());
                        _imageList.Images.Add((Icon)large_icon.Clone());
                    }

                    _nFolderIconIndex = imageListPosition;
                }
                return _nFolderIconIndex;
            }
            else 
            {
                //it is a file
               return AddFileIcon(strPath);
            }
        }
        /// <summary>
        /// Extract and add icons for Drives to the lis
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns></returns>
        public int AddDriveIcon(string strPath)
        {
            // The position is taken before the cross-thread check and returned as -1 when the
            // shell gives no icon.
            int imageListPosition = _imageList.Images.Count;

            //this function may be called from another thread - must switch to the
            //the thread that created this object when accessing the controls
            if (_owner != null && _owner.InvokeRequired)
            {
                AddIconDelegate callback = new AddIconDelegate(AddDriveIcon);
                return (int)_owner.Invoke(callback, new object[] { strPath });
            }

            using (Icon icon = ShellInterop.Win32.GetIcon(strPath, true))
            {
                if (icon != null)
                {
                    _imageList.Images.Add(icon);
                }
                else
                {
                    imageListPosition = -1;
                }
            }

            return imageListPosition;
        }
        /// <summary>
        /// This will extract an icon for a file
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private int AddFileIcon(string filePath)
        {
            if(false == File.Exists(filePath))
            {
                throw new FileNotFoundException("File does not exist");
            }
            // The text after the last dot is the cache key. For "C:\a.b\file", that is "b\file",
            // and a name with no dot keys on the whole path.
            string[] extension_split = filePath.Split('.');
            String extension = extension_split.GetValue(extension_split.GetUpperBound(0)) as String;

            if(_extensionList.ContainsKey(extension.ToUpper()))
            {
                return (int)_extensionList[extension.ToUpper()];
            }
            else
            {
                int imageListPosition = _imageList.Images.Count;
                try
                {
                    using (Icon icon = ShellInterop.Win32.GetIcon(filePath, true))
                    {
                        if (icon != null)
                        {
                            _imageList.Images.Add(icon);
                        }

                        // The extension is cached even when no icon was added. Its index then
                        // points at whatever image is added next.
                        AddExtension(extension.ToUpper(), imageListPosition);
                    }
                }
                catch (Exception)
                {
                    // Something bad that we don't want to worry about happened
                    //just use the same image we use for no icon
                    imageListPosition--;
                }

                return imageListPosition;
            }
        }

        /// <summary>
        /// Clear all internal caches and the underlying image list
        /// </summary>
        public void ClearLists()
        {
            // The folder index is reset here as well.
            _imageList.Images.Clear();
            _extensionList.Clear();
            _nFolderIconIndex = -1;
        }

        #region members
        #region internal data

        // All Directories have exactly the same icon
        private int _nFolderIconIndex = -1;

        #endregion
        // Hashtable of extensions->icon index
        private Hashtable _extensionList = new Hashtable();
        // underlying image list
        private ImageList _imageList = new ImageList();
        // Owner of the Image List
        Control _owner = null;
        #endregion
    }
}
