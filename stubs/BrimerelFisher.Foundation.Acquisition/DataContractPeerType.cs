// Stand-in for the maker's DataContractPeerType: a PeerType as a data contract, written as JSON.
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace BrimerelFisher.Foundation.Acquisition
{
    [DataContract]
    public class DataContractPeerType
    {
        public DataContractPeerType(PeerType peerType)
        {
            Id = peerType.Id;
        }

        [DataMember]
        public Guid Id { get; set; }

        public string JSon
        {
            get
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    new DataContractJsonSerializer(typeof(DataContractPeerType)).WriteObject(stream, this);
                    return Encoding.UTF8.GetString(stream.ToArray());
                }
            }
        }
    }
}
