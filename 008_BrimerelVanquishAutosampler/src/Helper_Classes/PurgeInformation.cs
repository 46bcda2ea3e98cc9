/*
 * Bundles the names, cycle counts and speeds of a strong and a weak purge solvent into one object
 * whose values can't change after construction. The constructor copies each argument into a
 * property with a private setter, so nothing outside the class can change them later. No argument
 * is checked, so null names or negative counts are stored as given.
 */
namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
    internal class PurgeInformation
    {
        /// <summary>
        /// Collects the information for PurgeSolvent
        /// </summary>
        internal PurgeInformation(string solventStrongName, int purgeSolventStrongCycles, int purgeSolventStrongSpeed,
            string solventWeakName, int purgeSolventWeakCycles, int purgeSolventWeakSpeed)
        {
            this.SolventStrongName = solventStrongName;
            this.PurgeSolventStrongCycles = purgeSolventStrongCycles;
            this.PurgeSolventStrongSpeed = purgeSolventStrongSpeed;
            this.SolventWeakName = solventWeakName;
            this.PurgeSolventWeakCycles = purgeSolventWeakCycles;
            this.PurgeSolventWeakSpeed = purgeSolventWeakSpeed;
        }

        internal string SolventStrongName { get; private set; }

        internal string SolventWeakName { get; private set; }

        internal int PurgeSolventStrongCycles { get; private set; }

        internal int PurgeSolventWeakCycles { get; private set; }

        internal int PurgeSolventStrongSpeed { get; private set; }

        internal int PurgeSolventWeakSpeed { get; private set; }
    }
}
