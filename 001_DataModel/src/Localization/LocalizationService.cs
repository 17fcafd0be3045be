using System;
using System.Linq.Expressions;

namespace DataModel.Localization
{
    /// <summary>
    /// Gives the text of a resource property in the current UI culture.
    /// </summary>
    public static class LocalizationService
    {
        public static string Resolve(Expression<Func<string>> resource)
        {
            return resource.Compile()();
        }
    }
}
