/*
 * Seven values: None is 0, and the other six run from 1 to 6.
 */
namespace Brimerel.Vanquish.Autosampler.Helper_Classes
{
  public enum TrayTypeDistortion
  {
    None    = 0,
    DtoHN   = 1,
    DtoH    = 2,
    DtoHP   = 3,
    DtoVN   = 4,
    DtoV    = 5,
    DtoVP   = 6
  }
}
