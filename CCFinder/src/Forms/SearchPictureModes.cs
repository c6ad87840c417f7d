/*
 * Lists three modes for searching pictures: free pictures, attribution needed, or no use.
 */
namespace CCFinder.Forms
{
    public enum SearchPictureModes
    {
        FreePictures,
        AttributionNeeded,
        NoUse
    }


   
}
