// Stand-in for Microsoft.Drawing's imaging (the device's image renderer), used only to load an
// image from a buffer: here the image is a System.Drawing bitmap.
using System.Drawing;
using System.IO;

namespace Microsoft.Drawing
{
    public interface IImage
    {
    }

    public enum BufferDisposalFlag
    {
        BufferDisposalFlagNone
    }

    public class ImagingFactory
    {
        private class BitmapImage : IImage
        {
            public Image Image;
        }

        public static ImagingFactory GetImaging()
        {
            return new ImagingFactory();
        }

        public void CreateImageFromBuffer(byte[] buffer, uint size, BufferDisposalFlag flag, out IImage image)
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.Image = Image.FromStream(new MemoryStream(buffer, 0, (int)size));
            image = bitmap;
        }
    }
}
