using System;
using System.Runtime.Serialization;
namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Defines the UserControlAssemblySignature data contract
    /// </summary>
    [DataContract]
    public class UserControlAssemblySignature
    {
        /// <summary>
        /// Gets or sets the user control assembly identifier
        /// </summary>
        [DataMember]
        public string Identifier { get; set; }

        /// <summary>
        /// Gets or sets the date when the assembly was created
        /// </summary>
        [DataMember]
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Gets or sets the MD5 hash of the user control assembly
        /// </summary>
        [DataMember]
        public string Md5Hash { get; set; }
    }
}
