// Stand-in for the host maker's CmHelpers.UnitConversion: physical units by name, converted for real (pressure, flow).
using System;
using System.Linq;

namespace CmHelpers
{
    public class UnitConversion
    {
        /// <summary>The units known; a name that matches none is <see cref="Invalid"/>.</summary>
        public enum PhysUnitEnum
        {
            Invalid,
            MilliBar,
            PhysUnitEnum_BAR,
            PhysUnitEnum_KiloPascal,
            PhysUnitEnum_MegaPascal,
            PhysUnitEnum_PSI,
            PhysUnitEnum_Milliliter_Per_Minute,
            PhysUnitEnum_Microliter_Per_Minute,
            PhysUnitEnum_Nanoliter_Per_Minute,
        }

        private sealed class Unit
        {
            public PhysUnitEnum Id;
            public string Latin;
            public string Name;
            public string Dimension;
            /// <summary>Value of 1 of this unit in the dimension's base unit (bar, mL/min).</summary>
            public double Factor;
        }

        private static readonly Unit[] Units =
        {
            new Unit { Id = PhysUnitEnum.MilliBar, Latin = "mbar", Name = "mbar", Dimension = "pressure", Factor = 0.001 },
            new Unit { Id = PhysUnitEnum.PhysUnitEnum_BAR, Latin = "bar", Name = "bar", Dimension = "pressure", Factor = 1.0 },
            new Unit { Id = PhysUnitEnum.PhysUnitEnum_KiloPascal, Latin = "kPa", Name = "kPa", Dimension = "pressure", Factor = 0.01 },
            new Unit { Id = PhysUnitEnum.PhysUnitEnum_MegaPascal, Latin = "MPa", Name = "MPa", Dimension = "pressure", Factor = 10.0 },
            new Unit { Id = PhysUnitEnum.PhysUnitEnum_PSI, Latin = "psi", Name = "psi", Dimension = "pressure", Factor = 0.0689475729 },
            new Unit { Id = PhysUnitEnum.PhysUnitEnum_Milliliter_Per_Minute, Latin = "ml/min", Name = "ml/min", Dimension = "flow", Factor = 1.0 },
            new Unit { Id = PhysUnitEnum.PhysUnitEnum_Microliter_Per_Minute, Latin = "ul/min", Name = "\u00b5l/min", Dimension = "flow", Factor = 0.001 },
            new Unit { Id = PhysUnitEnum.PhysUnitEnum_Nanoliter_Per_Minute, Latin = "nl/min", Name = "nl/min", Dimension = "flow", Factor = 0.000001 },
        };

        /// <summary>The unit with the Latin (ASCII) or display name <paramref name="name"/>, case aside; else Invalid.</summary>
        public PhysUnitEnum PhysUnitFindLatin(string name)
        {
            Unit unit = Units.FirstOrDefault(u => string.Equals(u.Latin, name, StringComparison.OrdinalIgnoreCase)
                                                  || string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));
            return unit == null ? PhysUnitEnum.Invalid : unit.Id;
        }

        /// <summary>The unit's display name.</summary>
        public string PhysUnitName(PhysUnitEnum unit)
        {
            return Find(unit).Name;
        }

        /// <summary><paramref name="value"/> in <paramref name="from"/> given in <paramref name="to"/>; both must be of one dimension.</summary>
        public double PhysUnitConvert(PhysUnitEnum from, PhysUnitEnum to, double value)
        {
            Unit source = Find(from), target = Find(to);
            if (source.Dimension != target.Dimension)
                throw new ArgumentException("cannot convert " + source.Name + " to " + target.Name);
            return from == to ? value : value * source.Factor / target.Factor;
        }

        private static Unit Find(PhysUnitEnum id)
        {
            Unit unit = Units.FirstOrDefault(u => u.Id == id);
            if (unit == null)
                throw new ArgumentException("unknown unit " + id);
            return unit;
        }
    }
}
