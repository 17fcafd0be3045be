/*
 * Holds one official from the officials file. Sign is the key that judge marks are matched on, and
 * Name joins first and last name with a space.
 */
using System;

namespace TPSModel {
    public class Offical {
        public string Sign { get; set; }
        public string WDSFSign { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Name { 
            get {
                return FirstName + " " + LastName;
            } 
        }
        public string Club { get; set; }
        public int MIN { get; set; }
        private string Type { get; set; }
    }
}
