namespace TPSModel
{
    /// <summary>
    /// One entry of the translation tables: the key used in the data files, its German and English
    /// display texts and its German short code.
    /// </summary>
    public class TranslationElement
    {
        public TranslationElement(string key, string german, string english, string code)
        {
            Key = key;
            German = german;
            English = english;
            Code = code;
        }

        public string Key { get; set; }
        public string German { get; set; }
        public string English { get; set; }
        public string Code { get; set; }

        public string Text
        {
            get { return Model.Instance.Language == Model.Languages.German ? German : English; }
        }
    }
}
