namespace ZendaTro
{
    public static partial class TransformApi
    {
        /// <summary>
        /// Marks the parameter types of transforms; DoTransform copies and records them with the
        /// transform.
        /// </summary>
        public interface IParams
        {
        }
    }
}
