namespace Fenberia.Data.Models.Update
{
    public class UpdateErrorData
    {
        /// <summary>
        /// An NCUpdaterError member as an int.
        /// </summary>
        public int ErrorCode { get; set; }

        public string DetailErrorMsg { get; set; }
    }
}
