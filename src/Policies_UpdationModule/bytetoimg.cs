/*
 * Turns image bytes, such as the captcha's, into an Image read through a MemoryStream.
 */
using System.Drawing;
using System.IO;

namespace Policies_UpdationModule
{
    class bytetoimg
    {
        public Image byteArrayToImage(byte[] bytes)
        {
            return Image.FromStream(new MemoryStream(bytes));
        }
    }
}
