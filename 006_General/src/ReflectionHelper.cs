namespace General
{
    public class ReflectionHelper
    {
        /// <summary>
        /// The value at a dotted property path of the object, such as "Couple.LastMan", as text;
        /// null when a step on the path is null.
        /// </summary>
        public static string GetPathValue(object obj, string path)
        {
            foreach (var name in path.Split('.'))
            {
                obj = obj?.GetType().GetProperty(name).GetValue(obj, null);
            }

            return obj?.ToString();
        }
    }

}
