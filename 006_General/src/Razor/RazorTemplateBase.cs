using System.Text;

namespace General.Razor
{
    /// <summary>
    /// Base class of the compiled templates: the generated Execute writes the template's text and
    /// values into Buffer, and the template reads Model.
    /// </summary>
    public abstract class RazorTemplateBase
    {
        public object Model { get; set; }

        public StringBuilder Buffer { get; } = new StringBuilder();

        public abstract void Execute();

        public void Write(object value)
        {
            Buffer.Append(value);
        }

        public void WriteLiteral(string text)
        {
            Buffer.Append(text);
        }
    }
}
