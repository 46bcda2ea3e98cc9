// Stand-in for the maker's PeerType: a bus participant named by a Guid; the default types are fixed Guids, any other Guid is an entity.
using System;
using System.Linq;

namespace BrimerelFisher.Foundation.Acquisition
{
    public class PeerType
    {
        public static readonly PeerType NotDefined = Default("NotDefined");
        public static readonly PeerType All = Default("All");
        public static readonly PeerType AllDevices = Default("AllDevices");
        public static readonly PeerType Applications = Default("Applications");
        public static readonly PeerType ControlsContainer = Default("ControlsContainer");
        public static readonly PeerType AcquisitionService = Default("AcquisitionService");
        public static readonly PeerType PlatformEnterpriseService = Default("PlatformEnterpriseService");

        private static PeerType[] _defaults;

        public PeerType(Guid id)
        {
            Id = id;
        }

        private PeerType(Guid id, string name) : this(id)
        {
            Name = name;
        }

        private static PeerType Default(string name)
        {
            return new PeerType(SystemIdentityUtility.ToDeterministicGuid("PeerType." + name), name);
        }

        private static PeerType[] Defaults
        {
            get { return _defaults ?? (_defaults = new[] { NotDefined, All, AllDevices, Applications, ControlsContainer, AcquisitionService, PlatformEnterpriseService }); }
        }

        public Guid Id { get; private set; }

        public string Name { get; private set; }

        public string StringRepresentation { get { return Id.ToString(); } }

        public bool IsEntity { get { return Defaults.All(d => d.Id != Id); } }

        public Guid EntityId { get { return Id; } }

        /// <summary>The default type with this Guid, else NotDefined.</summary>
        public static PeerType GetPeerType(Guid id)
        {
            return Defaults.FirstOrDefault(d => d.Id == id) ?? NotDefined;
        }

        public static bool IsValidStringRepresentationOfDefaultType(string text)
        {
            Guid id;
            return Guid.TryParse(text, out id) && Defaults.Any(d => d.Id == id);
        }

        public override bool Equals(object obj)
        {
            PeerType other = obj as PeerType;
            return other != null && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return Name ?? StringRepresentation;
        }
    }
}
