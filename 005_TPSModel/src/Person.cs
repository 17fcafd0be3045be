/*
 * Plain data holder for a person, with every property a string, including Min and ActiveCoupleId;
 * it has no logic or validation.
 */
namespace TPSModel
{
    public class Person
    {
        public string Min
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        }
        public string Surname
        {
            get;
            set;
        }
        public string Country
        {
            get;
            set;
        }
        public string ActiveCoupleId
        {
            get;
            set;
        }
    }
}
