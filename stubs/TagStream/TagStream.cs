// Stand-in for System.IO.TagStream of the ID3 library the Tags folder comes from: only ReadText, which Tags.ID3.ID3v2Frames.Price calls.
namespace System.IO
{
    using System.Text;
    using Tags.ID3;

    /// <summary>
    /// Reads the text fields of ID3 frames from a stream.
    /// </summary>
    public class TagStream
    {
        private readonly Stream stream;

        public TagStream(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Reads length bytes and decodes them in the given encoding; the text ends at the first NUL.
        /// </summary>
        public string ReadText(int length, TextEncodings encoding)
        {
            var bytes = new byte[length];
            var read = 0;
            while (read < length)
            {
                var n = this.stream.Read(bytes, read, length - read);
                if (n == 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }

            Encoding textEncoding;
            switch (encoding)
            {
                case TextEncodings.UTF_16:
                    textEncoding = Encoding.Unicode;
                    if (length >= 2 && bytes[0] == 0xFE && bytes[1] == 0xFF)
                    {
                        textEncoding = Encoding.BigEndianUnicode;
                    }
                    break;
                case TextEncodings.UTF_16BE:
                    textEncoding = Encoding.BigEndianUnicode;
                    break;
                case TextEncodings.UTF8:
                    textEncoding = Encoding.UTF8;
                    break;
                default:
                    textEncoding = Encoding.GetEncoding(28591);
                    break;
            }

            var text = textEncoding.GetString(bytes).TrimStart('\uFEFF');
            var end = text.IndexOf('\0');
            return end < 0 ? text : text.Substring(0, end);
        }
    }
}
