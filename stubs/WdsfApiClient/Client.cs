// Stand-in for the WDSF API client and the WDSF results service behind it, which cannot be had
// here: an in-memory service that keeps what is registered and saved, and gives it back as
// copies. Only the members that the result sender calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Wdsf.Api.Client.Models;

namespace Wdsf.Api.Client
{
    public class Client
    {
        /// <summary>
        /// Saved objects stay here in memory, stored and returned as BinaryFormatter copies, where
        /// the real client talks to the WDSF web service.
        /// </summary>
        private readonly Dictionary<Uri, object> stored = new Dictionary<Uri, object>();
        private int lastId;

        public IList<ParticipantCouple> GetCoupleParticipants(int competitionId)
        {
            return stored.Values.OfType<ParticipantCoupleDetail>().Where(p => p.CompetitionId == competitionId)
                .Select(p => new ParticipantCouple { Id = p.Id, StartNumber = p.StartNumber.ToString() }).ToList();
        }

        public ParticipantCoupleDetail GetCoupleParticipant(int id)
        {
            return Get<ParticipantCoupleDetail>(Location("participant", id));
        }

        public Uri SaveCoupleParticipant(ParticipantCoupleDetail participant)
        {
            // Ids come from one counter shared with officials; the real service assigns its own.
            participant.Id = ++lastId;
            return Store(Location("participant", participant.Id), participant);
        }

        public bool UpdateCoupleParticipant(ParticipantCoupleDetail participant)
        {
            return Store(Location("participant", participant.Id), participant) != null;
        }

        public Uri SaveOfficial(OfficialDetail official)
        {
            official.Id = ++lastId;
            return Store(Location("official", official.Id), official);
        }

        public T Get<T>(Uri uri)
        {
            return (T)Copy(stored[uri]);
        }

        private static Uri Location(string kind, int id)
        {
            return new Uri(string.Format("memory://wdsf/{0}/{1}", kind, id));
        }

        private Uri Store(Uri uri, object value)
        {
            stored[uri] = Copy(value);
            return uri;
        }

        private static object Copy(object value)
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, value);
                stream.Position = 0;
                return formatter.Deserialize(stream);
            }
        }
    }
}
