namespace General
{
    public class ReflectionHelper
    {
        /// <summary>
        /// Ignores both arguments and always returns a fixed text.
        /// </summary>
        public static string GetPathValue(object obj, string path)
        {
            return "Hello World";
        }
    }

}
