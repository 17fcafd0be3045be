/*
 * Seeds a newly created database. Entity Framework calls Seed only when this initializer creates
 * the database. Seed then loads the XML content named in the constructor, adds countries from an
 * embedded tab-separated resource and adds one empty Event, saving after each stage.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;

namespace DataModel.Models 
{
    public class DatabaseCreator : CreateDatabaseIfNotExists<ScrutinusContext>
    {
        private string _xmlResourcename;

        public DatabaseCreator( string xmlResourceName)
        {
            _xmlResourcename = xmlResourceName;
        }

        public void LoadFromXml(ScrutinusContext context,string initialContent)
        {
            _xmlResourcename = initialContent;
            var loader = new XmlLoader();
            loader.LoadFromXml(context,initialContent);
        }

        protected override void Seed(ScrutinusContext context)
        {
            base.Seed(context);
            
            LoadFromXml(context, _xmlResourcename);
            context.SaveChanges();

            LoadCounties(context);
            context.SaveChanges();

            // so when we open the program, we always have an "empty" Event
            // able to receive participants:
            context.Events.Add(new Event() {Competitions = new List<Competition>(), Title = ""});
            context.SaveChanges();
        }

        private void LoadCounties(ScrutinusContext context)
        {
            using (Stream stream = typeof(XmlLoader).Assembly.
                              GetManifestResourceStream("DataModel.InitialData.counties.txt"))
            {
                var reader = new StreamReader(stream);
                while (!reader.EndOfStream)
                {
                    // Each line must hold at least two tab-separated fields, long name then IOC
                    // code; any further fields are ignored.
                    var fields = reader.ReadLine().Split('\t');
                    
                    context.CountryCodes.Add(new CountryCode { LongName = fields[0], IocCode = fields[1] });
                }
            }
            // LoadCounties saves its own rows, so the SaveChanges that follows it in Seed has
            // nothing left from this step.
            context.SaveChanges();

        }
    }

	    

}
