/*
 * Seeds a ScrutinusContext from an XML document embedded in the assembly, turning each element
 * into an entity through reflection. LoadType builds an object with its parameterless constructor
 * and copies each attribute onto the property of the same name through SetValue. It skips names
 * ending in "Id" other than "Id" itself, so LoadFromXml reads those reference attributes by hand
 * and resolves them with Single lookups against the context. LoadFromXml works through the element
 * kinds in a fixed order and saves after each group, so rows that a later group refers to are
 * already in the database when it queries them.
 */
using General.Extensions;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml;

namespace DataModel.Models
{
    public class XmlLoader
    {
        /// <summary>
        /// Converts the attribute text to the property's type and assigns it through the public
        /// setter. Only int, string, double and bool, with their nullable forms, are handled; any
        /// other type is only reported on the console and the property keeps its value.
        /// </summary>
        protected void SetValue(object obj, PropertyInfo property, string value)
        {
            if (property.PropertyType == typeof(Nullable<int>) ||
                property.PropertyType == typeof(int))
            {
                // An empty or null value leaves an int property at its constructor default instead
                // of reaching int.Parse, which would throw.
                if (String.IsNullOrEmpty(value))
                    return;

                // Non-numeric text such as "abc" makes int.Parse throw a FormatException, which
                // stops the whole load.
                property.GetSetMethod().Invoke(obj, new object[] { int.Parse(value) });
            }
            else if (property.PropertyType == typeof(String))
            {
                property.GetSetMethod().Invoke(obj, new object[] { value });
            }
            else if (property.PropertyType == typeof(double) || property.PropertyType == typeof(Nullable<double>))
            {
                property.GetSetMethod().Invoke(obj, new object[] { value.SaveParse() });
            }
            else if (property.PropertyType == typeof(bool) || property.PropertyType == typeof(Nullable<bool>))
            {
                // ToLower makes the comparison case-insensitive, so "True" and "TRUE" give true,
                // while any other text, such as "1" or "yes", gives false.
                property.GetSetMethod().Invoke(obj, new object[] { value.ToLower() == "true" ? true : false });
            }
            else
                Console.WriteLine("Unknown Type of Proptery: " + property.PropertyType.FullName);
        }

        /// <summary>
        /// T needs a public parameterless constructor: GetConstructor with an empty type array
        /// finds only public ones, and without one ctor is null and the Invoke throws.
        /// </summary>
        protected T LoadType<T>(XmlNode node)
        {
            Type type = typeof(T);
            ConstructorInfo ctor = type.GetConstructor(new Type[] { });
            T obj = (T)ctor.Invoke(null);
            foreach (XmlAttribute attribute in node.Attributes)
            {
                // Reference attributes such as "SectionId" or "FirstRoundTypeId" are skipped here
                // and resolved by the caller. The length test keeps a bare "Id" attribute, so
                // primary keys are still copied.
                if (attribute.Name.EndsWith("Id") && attribute.Name.Length > 2)
                {
                    System.Diagnostics.Debug.WriteLine("Skipping {0} of Class {1}", attribute.Name, type.ToString());
                    continue;
                }
                PropertyInfo property = type.GetProperty(attribute.Name);
                if (property != null)
                {
                    SetValue(obj, property, attribute.Value);
                }
                else
                {
                    // Any other attribute without a matching property stops the load, so each
                    // attribute name must match a public property of T exactly, since GetProperty
                    // is case-sensitive.
                    throw new Exception("Unknown Property Name " + attribute.Name);
                }
            }
            return obj;
        }

        /// <summary>
        /// Reads the embedded resource named xmlResourceName and adds its entities to context in
        /// dependency order. Every lookup by Id uses Single, so a referenced Id that is absent or
        /// duplicated throws and ends the run, while groups already saved stay in the database.
        /// </summary>
        public void LoadFromXml(ScrutinusContext context, String xmlResourceName)
        {
            XmlDocument xml = new XmlDocument();
            // With no resolver, the document does not fetch external DTDs or entities while it
            // loads.
            xml.XmlResolver = null;
            using (Stream s = typeof(XmlLoader).Assembly.GetManifestResourceStream(xmlResourceName))
            {
                xml.Load(s);
            }

            XmlNodeList sectionNodes = xml.GetElementsByTagName("Section");
            foreach (XmlNode node in sectionNodes)
            {

                Section o = LoadType<Section>(node);
                context.Sections.Add(o);
            }
            // Saving here writes the sections before later steps query context.Sections. DbSet
            // queries go to the database, so entities that have only been added would not be
            // found.
            context.SaveChanges();

            XmlNodeList danceNodes = xml.GetElementsByTagName("Dance");
            foreach (XmlNode node in danceNodes)
            {
                Dance o = LoadType<Dance>(node);
                context.Dances.Add(o);
            }
            context.SaveChanges();

            XmlNodeList roleNodes = xml.GetElementsByTagName("Role");
            foreach (XmlNode node in roleNodes)
            {

                context.Roles.Add(LoadType<Role>(node));
            }
            context.SaveChanges();

            XmlNodeList roundTypesNodes = xml.GetElementsByTagName("RoundType");
            foreach (XmlNode node in roundTypesNodes)
            {

                context.RoundTypes.Add(LoadType<RoundType>(node));
            }
            context.SaveChanges();

            XmlNodeList drawingTypesNodes = xml.GetElementsByTagName("DrawingType");
            foreach (XmlNode node in drawingTypesNodes)
            {
                context.DrawingTypes.Add(LoadType<DrawingType>(node));
            }
            context.SaveChanges();

            XmlNodeList classNodes = xml.GetElementsByTagName("Class");
            foreach (XmlNode node in classNodes)
            {
                context.Classes.Add(LoadType<Class>(node));
            }
            context.SaveChanges();

            XmlNodeList ageGroupTypesNodes = xml.GetElementsByTagName("AgeGroup");
            foreach (XmlNode node in ageGroupTypesNodes)
            {
                var t = LoadType<AgeGroup>(node);
                context.AgeGroups.Add(t);
                // The list is replaced so Classes starts empty even when the attribute is absent.
                // A value such as "1,3" links the classes with Id 1 and 3, which were saved in the
                // previous step.
                t.Classes = new List<Class>();
                if (node.Attributes["Classes"] != null)
                {
                    String[] ids = node.Attributes["Classes"].Value.Split(',');
                    foreach (var id in ids)
                    {
                        int parsedId = int.Parse(id);
                        var cls = context.Classes.Single(c => c.Id == parsedId);
                        t.Classes.Add(cls);
                    }
                }
            }
            context.SaveChanges();

            XmlNodeList competitionRuleNodes = xml.GetElementsByTagName("CompetitionRule");
            foreach (XmlNode node in competitionRuleNodes)
            {

                // FirstRoundTypeId is read directly because LoadType skips it. The attribute is
                // required, because a missing one makes the indexer return null.
                int firstRoundTypeId = int.Parse(node.Attributes["FirstRoundTypeId"].Value);
                CompetitionRule t = LoadType<CompetitionRule>(node);
                t.RoundType = context.RoundTypes.Single(r => r.Id == firstRoundTypeId);
                if (node.Attributes["DefaultNumberOfMarks"] != null)
                {
                    MarkNumberType numberOfMarks = MarkNumberType.Undefined;
                    // TryParse assigns numberOfMarks in every case. Text that names no member
                    // therefore leaves the enum's default value, not the Undefined set above.
                    Enum.TryParse(node.Attributes["DefaultNumberOfMarks"].Value, out numberOfMarks);
                    t.DefaultNumberOfMarks = numberOfMarks;
                }
                context.CompetitionRules.Add(t);
            }
            context.SaveChanges();

            XmlNodeList competitionTypeNodes = xml.GetElementsByTagName("CompetitionType");
            foreach (XmlNode node in competitionTypeNodes)
            {

                int competitionRuleId = int.Parse(node.Attributes["CompetitionRuleId"].Value);
                CompetitionType t = LoadType<CompetitionType>(node);
                t.CompetitionRule = context.CompetitionRules.Single(r => r.Id == competitionRuleId);
                context.CompetitionTypes.Add(t);
                // Each competition type is saved as soon as it is added, so it is in the database
                // before the next node is processed.
                context.SaveChanges();
            }

            XmlNodeList judgingComponentNodes = xml.GetElementsByTagName("JudgingComponent");
            foreach (XmlNode node in judgingComponentNodes)
            {
                context.JudgingComponents.Add(LoadType<JudgingComponent>(node));
            }
            context.SaveChanges();

            XmlNodeList judgingComponentsCompetitionTypeNodes = xml.GetElementsByTagName("JudgingComponentsCompetitionType");
            foreach (XmlNode node in judgingComponentsCompetitionTypeNodes)
            {

                // These attribute names have no Id suffix. Each node only links an existing
                // component to an existing type without creating an entity, and the SaveChanges
                // below writes the links.
                int componentId = int.Parse(node.Attributes["JudgingComponent"].Value);
                int typeId = int.Parse(node.Attributes["CompetitionType"].Value);
                JudgingComponent judgingComponent = context.JudgingComponents.Single(c => c.Id == componentId);
                CompetitionType competitionType = context.CompetitionTypes.Single(t => t.Id == typeId);
                competitionType.JudgingComponents.Add(judgingComponent);
            }
            context.SaveChanges();

            XmlNodeList danceTemplateNodes = xml.GetElementsByTagName("DanceTemplate");

            foreach (XmlNode node in danceTemplateNodes)
            {
                int sectionId = int.Parse(node.Attributes["SectionId"].Value);
                
                DanceTemplate template = LoadType<DanceTemplate>(node);
                template.Section = context.Sections.Single(s => s.Id == sectionId);
                // ClassId and AgeGroupId are optional, and when one is absent the template has no
                // class or age group. SectionId, above, is required.
                if (node.Attributes["ClassId"] != null)
                {
                    int classId = int.Parse(node.Attributes["ClassId"].Value);
                    template.Class = context.Classes.Single(c => c.Id == classId);
                }
                else
                    template.Class = null;
                if (node.Attributes["AgeGroupId"] != null)
                {
                    int ageGroupId = int.Parse(node.Attributes["AgeGroupId"].Value);
                    template.AgeGroup = context.AgeGroups.Single(c => c.Id == ageGroupId);
                }
                else
                    template.AgeGroup = null;

                context.DanceTemplates.Add(template);
                context.SaveChanges();
            }

            XmlNodeList officialNodes = xml.GetElementsByTagName("Official");
            foreach (XmlNode node in officialNodes)
            {
                Official o = LoadType<Official>(node);
                // Roles is required. Tokens that are not integers, or that match no role, are
                // skipped: with no role 99, "1,x,99" links only role 1.
                String[] ids = node.Attributes["Roles"].Value.Split(',');
                for (int i = 0; i < ids.Length; i++)
                {
                    int idOut = -1;
                    if (int.TryParse(ids[i], out idOut))
                    {
                        var role = context.Roles.SingleOrDefault(r => r.Id == idOut);
                        if (role != null)
                            o.Roles.Add(role);

                    }

                }
                context.Officials.Add(o);
                context.SaveChanges();
            }

            XmlNodeList eventNodes = xml.GetElementsByTagName("Event");
            foreach (XmlNode node in eventNodes)
            {

                context.Events.Add(LoadType<Event>(node));
            }
            context.SaveChanges();

            XmlNodeList competitionNodes = xml.GetElementsByTagName("Competition");
            foreach (XmlNode node in competitionNodes)
            {

                // All four Ids and ExternalId must be present. ExternalId is copied by hand
                // because its name ends in "Id", so LoadType skipped it.
                int sectionId = int.Parse(node.Attributes["SectionId"].Value),
                    competitionTypeId = int.Parse(node.Attributes["CompetitionTypeId"].Value),
                    ageGroupId = int.Parse(node.Attributes["AgeGroupId"].Value),
                    classId = int.Parse(node.Attributes["ClassId"].Value);
                Competition t = LoadType<Competition>(node);
                t.Section = context.Sections.Single(s => s.Id == sectionId);
                // The competition is attached to the first event the database returns, whatever
                // the node holds.
                t.Event = context.Events.First();
                t.CompetitionType = context.CompetitionTypes.Single(c => c.Id == competitionTypeId);
                t.AgeGroup = context.AgeGroups.Single(a => a.Id == ageGroupId);
                t.Class = context.Classes.Single(c => c.Id == classId);
                t.ExternalId = node.Attributes["ExternalId"].Value;
                context.Competitions.Add(t);
            }
            context.SaveChanges();
        }
    }
}
