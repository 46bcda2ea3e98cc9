/*
 * Implements the control library's boolean, choice, alarm, carousel and rate-table interfaces over
 * plain in-memory fields. The carousel monitor creates a fixed set of slots, each owning its own
 * status wrappers, and its Reset returns every slot to zeroed values and the idle step. Members
 * these classes do not back throw NotSupportedException, so callers may only use the implemented
 * ones. The alarm manager reports no alarms and drops event subscriptions, and the rate table
 * keeps a single value, rate and time shared by every row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MasterSHSControlLib;
using Alarm = MasterSHSControlLib.Alarm;

namespace Brimerel.TriPlus300HS.Device.DemoMode
{
	internal class BooleanStatusWrapper : BooleanStatus, IBooleanStatus, _IParameterEvents_Event
	{
		private bool m_Status;

		/// <summary>
		/// Raises valueChanged only when the stored value differs, so setting true twice in a row
		/// fires one event; the field is written before the handler runs, so a handler reading
		/// Value sees the new state.
		/// </summary>
		internal void SetValue(bool newStatus)
		{
			if (Value != newStatus)
			{
				m_Status = newStatus;
				if (valueChanged != null)
				{
					valueChanged();
				}
			}
		}

		#region IBooleanStatus Members

		public bool Value { get { return m_Status; } }

		#endregion

		#region _IParameterEvents_Event Members

		public event _IParameterEvents_valueChangedEventHandler valueChanged;

		#endregion
	}


	/// <summary>
	/// Holds the value in an auto-property and raises no change event.
	/// </summary>
	internal class BooleanParameterWrapper : BooleanParameter, IBooleanParameter
	{
		#region IBooleanParameter members

		public bool Value { get; set; }

		#endregion
	}

	/// <summary>
	/// Takes its choices from an enum type, from a number-to-text map or from a copy of another
	/// choice parameter; the enum type is checked first, so it wins in both lookups when set.
	/// </summary>
	internal class ChoiceParameterWrapper : ChoiceParameter, IChoiceParameter
	{
		private readonly Type m_EnumType;
		private readonly Dictionary<int, string> m_Choices;

		public ChoiceParameterWrapper(Type enumTypeType)
		{
			m_EnumType = enumTypeType;
			// Value starts at the first valid value; for an enum with values 0, 1 and 2 that is 0,
			// and for an enum with no values FirstOrDefault gives 0.
			Value = GetValidValues().FirstOrDefault();
		}

		public ChoiceParameterWrapper(Dictionary<int, string> choices)
		{
			m_Choices = choices;
			// The map must not be null: GetValidValues would then return null and FirstOrDefault
			// throws ArgumentNullException.
			Value = GetValidValues().FirstOrDefault();
		}

		/// <summary>
		/// With a null source both the enum type and the map stay null, so GetValidValues returns
		/// null, GetItemText returns an empty string and Value stays 0.
		/// </summary>
		public ChoiceParameterWrapper(ChoiceParameter choiceParameter)
		{
			if (choiceParameter != null)
			{
				m_Choices = new Dictionary<int, string>();
				foreach (int validValue in choiceParameter.GetValidValues())
				{
					// Each number is narrowed to short for the text lookup but stored under its
					// int key.
					m_Choices.Add(validValue, choiceParameter.GetItemText((short)validValue));
				}
				Value = GetValidValues().FirstOrDefault();
			}
		}

		#region IChoiceParameter members

		public string GetItemText(short index)
		{
				// A number that is not a defined member of the enum gives an empty string, as does
				// a number missing from the map.
				if (m_EnumType != null)
				{
					object enumValue = Enum.ToObject(m_EnumType, index);
					if (Enum.IsDefined(m_EnumType, enumValue))
					{
						return Enum.GetName(m_EnumType, enumValue);
					}
				}
				else if (m_Choices != null && m_Choices.ContainsKey(index))
				{
					return m_Choices[index];
				}
				return string.Empty;
		}

		public int[] GetValidValues()
		{
			if (m_EnumType != null)
			{
				// Each enum member is boxed and converted to int, so the returned numbers are the
				// members' underlying values.
				return Enum.GetValues(m_EnumType).Cast<object>().Select(item => Convert.ToInt32(item)).ToArray();
			}
			if (m_Choices != null)
			{
				return m_Choices.Keys.Cast<object>().Select(item => Convert.ToInt32(item)).ToArray();
			}
			return null;
		}

		public int Value { get; set; }

		#endregion
	}

	internal class DemoAlarmClass : AlarmClass
	{

	}
	/// <summary>
	/// Reports zero alarms, returns a new empty alarm object for any index, and its event accessors
	/// discard handlers, so alarmsVectorChanged never reaches a subscriber.
	/// </summary>
	internal class DemoAlarmManager : AlarmManager, IAlarmManager, _IAlarmManagerEvents_Event
	{
		public short AlarmCount
		{
			get { return 0; }
		}

		public Alarm get_Alarms(short index)
		{
			return new DemoAlarmClass();
		}

		public event _IAlarmManagerEvents_alarmsVectorChangedEventHandler alarmsVectorChanged
		{
			add { }
			remove { }
		}

		internal void ApplyDefaultValues()
		{
		}
	}

	internal class DemoCarouselMonitor : CarouselMonitor, ICarouselMonitor
	{
		/// <summary>
		/// Slots are addressed from 1 to this count; the list behind them is 0-based.
		/// </summary>
		private const int OvenPositions = 18;

		private readonly List<DemoCarouselSlot> m_CarouselSlots;

		internal DemoCarouselMonitor()
		{
			// All slots are created up front and the list never grows or shrinks afterwards.
			m_CarouselSlots = new List<DemoCarouselSlot>(OvenPositions);
			for (int i = 0; i < OvenPositions; i++)
			{
				m_CarouselSlots.Add(new DemoCarouselSlot());
			}
			SamplingPosition = new DoubleStatusWrapper();
		}

		public DoubleStatus CurrentVialInternalAnalysis
		{
			get { throw new NotSupportedException(); }
		}

		public DoubleStatus InsertionPosition
		{
			get { throw new NotSupportedException(); }
		}

		public DoubleStatus SamplingPosition { get; private set; }

		public CarouselSlot get_CarouselSlot(int index)
		{
			if (index < 1 || index > OvenPositions)
			{
				throw new ArgumentException("index must be in range [1,18]");
			}
			// Index 1 maps to list element 0 and index 18 to element 17; 0 or 19 throws before the
			// list is touched.
			return m_CarouselSlots[index - 1];
		}

		public CarouselSlot get_SlotByVial(int Vial)
		{
			// Returns the first slot whose vial number, truncated to int, equals Vial, or null if
			// none does; after Reset every slot holds 0, so Vial 0 returns slot 1.
			return m_CarouselSlots.Find(elem => (int)elem.VialNumber.Value == Vial);
		}

		internal void Reset()
		{
			foreach (DemoCarouselSlot carouselSlot in m_CarouselSlots)
			{
				carouselSlot.Reset();
			}
		}
	}

	internal class DemoCarouselSlot : CarouselSlot, ICarouselSlot
	{
		private CarouselSlotStepConstants m_CurrentSlotStep;

		internal DemoCarouselSlot()
		{
			ElapsedTime = new DoubleStatusWrapper();
			Step = new StringStatusWrapper();
			TotalTime = new DoubleStatusWrapper();
			VialNumber = new DoubleStatusWrapper();
			StepNumber = new DoubleStatusWrapper();
			m_CurrentSlotStep = CarouselSlotStepConstants.cslIDLE;
		}

		public StringStatus BarcodeStr
		{
			get { throw new NotSupportedException(); }
		}

		public DoubleStatus ElapsedTime { get; private set; }

		public BooleanStatus FakeVial
		{
			get { throw new NotSupportedException(); }
		}

		public CarouselSlotStepConstants GetVialStepConstant()
		{
			return m_CurrentSlotStep;
		}

		public StringStatus Step { get; set; }

		public DoubleStatus TotalTime { get; set; }

		public DoubleStatus VialNumber { get; set; }

		public DoubleStatus StepNumber { get; set; }

		/// <summary>
		/// The casts require the status properties to still hold the wrapper objects made in the
		/// constructor; Step, TotalTime, VialNumber and StepNumber have public setters, and any
		/// other object assigned there makes this cast throw.
		/// </summary>
		internal void Reset()
		{
			((DoubleStatusWrapper)this.ElapsedTime).SetValue(0);
			((StringStatusWrapper)this.Step).SetValue(string.Empty);
			((DoubleStatusWrapper)this.VialNumber).SetValue(0);
			((DoubleStatusWrapper)this.StepNumber).SetValue(0);
			((DoubleStatusWrapper)this.TotalTime).SetValue(0);
			m_CurrentSlotStep = CarouselSlotStepConstants.cslIDLE;
		}

		/// <summary>
		/// Write-only; the value set here is read back through GetVialStepConstant.
		/// </summary>
		internal CarouselSlotStepConstants CarouselSlotStep
		{
			set{m_CurrentSlotStep = value;}
		}
	}

	/// <summary>
	/// Stores one value, one rate and one time, ignoring row and column arguments; set_CellValue
	/// and set_Value share the value field, so after set_Value(3, 10) a get_CellValue for any row
	/// or column returns 10.
	/// </summary>
	internal class DemoRateTable : RateTable, IRateTable
	{
		private double m_value;
		private double m_rate;
		private double m_time;


		#region IRateTable Members

		public string RateCaption
		{
			get { throw new NotSupportedException(); }
		}

		public string RateMeasureUnit
		{
			get { throw new NotSupportedException(); }
		}

		public short RowCount
		{
			get { throw new NotSupportedException(); }
		}

		public string TimeCaption
		{
			get { throw new NotSupportedException(); }
		}

		public string TimeMeasureUnit
		{
			get { throw new NotSupportedException(); }
		}

		public string ValueCaption
		{
			get { throw new NotSupportedException(); }
		}

		public string ValueMeasureUnit
		{
			get { throw new NotSupportedException(); }
		}

		public double get_CellValue(
			short rowNo,
			RateTableColumns col)
		{
			return m_value;
		}

		public short get_ColumnDecimalPrecision(RateTableColumns col)
		{
			throw new NotSupportedException();
		}

		public double get_Max(RateTableColumns colNo)
		{
			throw new NotSupportedException();
		}

		public double get_Min(RateTableColumns colNo)
		{
			throw new NotSupportedException();
		}

		public double get_Rate(short rowNo)
		{
			return m_rate;
		}

		public double get_Time(short rowNo)
		{
			return m_time;
		}

		public string get_ToStringValue(
			short rowNo,
			RateTableColumns colNo)
		{
			throw new NotSupportedException();
		}

		public double get_Value(short rowNo)
		{
			return m_value;
		}

		public void set_CellValue(
			short rowNo,
			RateTableColumns col,
			double newVal)
		{
			m_value = newVal;
		}

		public void set_Rate(
			short rowNo,
			double newVal)
		{
			m_rate = newVal;
		}

		public void set_Time(
			short rowNo,
			double pVal)
		{
			m_time = pVal;
		}

		public void set_Value(
			short rowNo,
			double pVal)
		{
			m_value = pVal;
		}

		#endregion
	}
}
