using System.IO;
using System.Linq;
using DataModel.Models;
using Xunit;

namespace Tests
{
    public class DataModelTests
    {
        public const string InitialContent = "DataModel.InitialData.InitialContent.xml";

        public static ScrutinusContext NewDatabase(out string file)
        {
            file = Path.Combine(TestData.NewFolder(), "event.sdf");
            return new ScrutinusContext(file, InitialContent);
        }

        [Fact]
        public void NewFileIsCreatedSeededAndOpenedAgain()
        {
            string file;
            using (var context = NewDatabase(out file))
            {
                Assert.Equal(2, context.CompetitionRules.Count());
                Assert.Equal("Final", context.RoundTypes.Single(r => r.Id == 4).Name);
                Assert.Equal("GER", context.CountryCodes.Single(c => c.LongName == "Germany").IocCode);
                Assert.Equal("", context.Events.Single().Title);
                Assert.Equal(4, context.CompetitionTypes.Single(t => t.Federation == "WDSF").JudgingComponents.Count);
                context.Couples.Add(new Couple { FirstMan = "Anton", LastMan = "Albers", FirstWoman = "Anna", LastWoman = "Arndt" });
                context.SaveChanges();
            }
            using (var context = new ScrutinusContext(file, InitialContent))
            {
                Assert.Equal("Albers", context.Couples.Single().LastMan);
                Assert.Single(context.Events);
            }
            using (var context = new ScrutinusContext("Data Source=" + file, InitialContent))
            {
                Assert.Equal("Albers", context.Couples.Single().LastMan);
            }
        }
    }
}
