/*
 * Turns image bytes into a Bitmap read from a MemoryStream.
 */
using System.Drawing;
using System.IO;

namespace Valdenor.Uteis.Compact
{
    public class Conversor
    {
        public static Bitmap BytesParaBitmap(byte[] Bytes)
        {
            return new Bitmap(new MemoryStream(Bytes));
        }
    }
}
