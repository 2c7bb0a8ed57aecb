namespace Fenberia.Controls
{
    /// <summary>
    /// Region images. No view shows one yet, so Init only keeps the region.
    /// </summary>
    public class DynamicImageResource
    {
        private string _ServiceRegion;

        public void Init(string serviceRegion, string imagePath)
        {
            _ServiceRegion = serviceRegion;
        }
    }
}
