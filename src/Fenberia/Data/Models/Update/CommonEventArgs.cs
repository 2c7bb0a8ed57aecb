namespace Fenberia.Data.Models.Update
{
    using Fenberia.Data.Enums;

    public class CommonEventArgs
    {
        public CommonParameterType What { get; set; }

        /// <summary>
        /// For Progress, an object[] whose first item is the percent as a float.
        /// </summary>
        public object Params { get; set; }
    }
}
