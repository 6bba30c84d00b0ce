/*
 * Pairs a display name with a picture number, from which PictureString builds a PNG path in an
 * Images folder.
 */
using Configuratore_XC3.Model.Common;

namespace GenericNet.Model.Node
{
    public class Item
    {
        #region properties

        public int PictureID
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string PictureString
        {
            get
            {
                // Example: PictureID 7 gives the result of getCurrentPath followed by
                // \Images\7.png.
                return GenericUtility.getCurrentPath() + @"\Images\" + PictureID.ToString() + ".png";
            }
        }

        #endregion
       
    }
}
