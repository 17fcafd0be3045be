/*
 * Data holder for an event: WDSF id, place and date range.
 */
namespace TPSModel {
    using System;

    public class Event {
        public int WdsfId { get; set; }
        public string Place { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateUntil { get; set; }
    }
}
