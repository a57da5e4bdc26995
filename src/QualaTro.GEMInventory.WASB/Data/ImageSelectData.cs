/*
 * Plain data holder pairing an image string with a name and a long size.
 */
namespace QualaTro.GEMInventory.WASB.Data
{
    public class ImageSelectData
    {
        public string   Image  { get; set; }
        public string   Name  { get; set; }
        public long     Size  { get; set; }
    }
}
