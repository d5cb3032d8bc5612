using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using IXVIRO.Common;

using IXVIRO.Models.Helpers;
using IXVIRO.Models.ConfigData.Photos;
using IXVIRO.Services.DB.Photos;

namespace IXVIRO.Common
{
    /// <summary>
    /// This image list ties the graphics to their ID's, so position doesn't matter as much.
    /// </summary>
    [ToolboxItem(false)]
    public class SolversImageList : Component
    {

        #region Fields ***********************************************************

        private ImageList mImageList;
        private Dictionary<string, int> mKeyIndexMap; //key, index.
        private IContainer mComponents;

        #endregion

        #region Lifecycle ********************************************************

        private static SolversImageList _Instance = null;

        private SolversImageList()
        {
            InitializeComponent();
        }

        #endregion

        #region **********
        /// <summary>
        /// Returns the ImageList in the "SolversImageList"
        /// </summary>
        public System.Windows.Forms.ImageList GImageList
        {
            get { return mImageList; }
            set { mImageList = value; }
        }

        /// <summary>
        /// Use this if you don't need a foundational object.
        /// </summary>
        public static SolversImageList Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new SolversImageList();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// This method initializes this instance.
        /// Do not change it with Designers like Visual Studio.
        /// </summary>
        private void InitializeComponent()
        {
            this.mComponents = new System.ComponentModel.Container();
            this.mImageList = new ImageList(this.mComponents)
            {
                ColorDepth = ColorDepth.Depth32Bit,
                ImageSize = new Size(15, 20),
                TransparentColor = Color.Transparent
            };
            this.mKeyIndexMap = new Dictionary<string, int>();
        }

        /// <summary>
        /// Returns the index or -1 if it cannot be found.
        /// Query with a string, like "UNKNWN"
        /// </summary>
        public int this[string key]
        {
            get
            {
                if (!mKeyIndexMap.Keys.Contains(key))
                {
                    return -1;
                }
                return mKeyIndexMap[key];
            }
        }

        public static void Update(WCfg cfg, string key)
        {
            byte[] blob = cfg.DSM.Get<IPhotoService>().GetPhotoBlob(key);
            cfg.DSM.Release<IPhotoService>();
            // With no stored photo the list and map stay unchanged.
            if (blob == null) return;

            Image image = DUtil.ByteArrayToImage(blob);

            ImageList imageList = Instance.GImageList;
            // -1 means the key has no image yet.
            int index = Instance[key];

            //if it is a new image, add it
            if (index == -1)
            {
                // The key maps to the current Count, which is the position the next Add fills, so
                // this must run before Images.Add.
                Instance.mKeyIndexMap.Add(key, imageList.Images.Count);
                imageList.Images.Add(image);
            }
            else //otherwise, replace the old one
            {
                // Adding at the end, copying into place and removing the extra keeps the count and
                // every other index unchanged, so the stored positions in mKeyIndexMap stay valid.
                imageList.Images.Add(image); //at the end...
                imageList.Images[index] = imageList.Images[imageList.Images.Count - 1]; //move into place...
                imageList.Images.RemoveAt(imageList.Images.Count - 1); //remove the extra copy
            }
        }

        public static void AddImage(string solverID, byte[] photo)
        {
            ImageList imageList = Instance.GImageList;
            // The index is read before the image is added, so it points at the new image. A
            // solverID that is already mapped throws here and nothing is added.
            Instance.mKeyIndexMap.Add(solverID, imageList.Images.Count);
            imageList.Images.Add(DUtil.ByteArrayToImage(photo));
        }

        /// <summary>
        /// Initializes the SolversImageList and adds all the entries in the Database onto the list.
        /// </summary>
        public static void InitializeSolversPhotos(WCfg cfg)
        {
            ImageList imageList = Instance.GImageList;

            int count = 0;

            //Add the unknown person photo
            imageList.Images.Add(Properties.Resources.UnknownPerson);
            // Counting from zero assumes the list is empty, so this runs once; a second call
            // throws on the duplicate "UNKNWN" key.
            Instance.mKeyIndexMap.Add("UNKNWN", count++);

            //Add all the other pics.
            var pps = cfg.DSM.Get<IPhotoService>().GetAllPhotos();
            cfg.DSM.Release<IPhotoService>();
            foreach (IDPhotoPair pp in pps)
            {
                imageList.Images.Add(DUtil.ByteArrayToImage(pp.Photo));
                // count rises with each Add, so it always equals the image's position.
                Instance.mKeyIndexMap.Add(pp.ID, count++); //map from the photo id to the position of the photo in the image list.
            }
        }

        #endregion
    }
}
