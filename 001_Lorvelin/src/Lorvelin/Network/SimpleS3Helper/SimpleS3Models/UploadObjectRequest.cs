/*
 * Pairs a file name with the raw bytes to upload under that name.
 */
namespace Lorvelin.Network.SimpleS3Helper.SimpleS3Models
{
    public class UploadObjectRequest
    {
        public string FileName { get; set; }
        public byte[] Content { get; set; }
    }
}
