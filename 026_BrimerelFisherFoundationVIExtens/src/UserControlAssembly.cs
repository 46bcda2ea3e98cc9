using System;
using System.Runtime.Serialization;
namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Defines the UserControlAssembly data contract
    /// </summary>
    [DataContract]
    public class UserControlAssembly
    {
        /// <summary>
        /// Gets or sets the user control assembly identifier
        /// </summary>
        [DataMember]
        public string Identifier { get; set; }

        /// <summary>
        /// Gets or sets the assembly name
        /// </summary>
        [DataMember]
        public string AssemblyName { get; set; }

        /// <summary>
        /// Gets or sets the date when the assembly was created
        /// </summary>
        [DataMember]
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Gets or sets the byte array of the assembly stream
        /// </summary>
        [DataMember]
        public byte[] Stream { get; set; }
    }
}
