/*
 * Holds one adapter per named table, each a GenericTable subclass that keeps its records in the
 * inherited Rows list and exposes the record being worked on through a public current field. The
 * base class moves the cursor CurrentRow; CallReadValues loads the row at the cursor into current,
 * callers change current, and CallUpdate writes a fresh record built from it back into the same
 * slot. CallInsertNew places a default record at the cursor. Rows are filled in three ways:
 * PKGTable and PKTable from the inherited _dataTable, PROCPTable one recordset row at a time, and
 * PPA3Table from a list. GetDataArray returns the rows as a typed array, and RIO is a separate
 * fixed-size buffer of raw (x, y) points.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Data;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

namespace Brimerel.Informatics.CDS.Processing.DataSetManager
{
	#region PIDPTable

	/// <summary>
	/// Adapter for the table named "PIDP"; every entry in Rows is expected to be a cfs_pidp_data.
	/// </summary>
	internal class PIDPTable : GenericTable
	{
		/// <summary>
		/// Starts as a default instance so fields can be set before any read; CallReadValues
		/// replaces it and CallUpdate copies from it.
		/// </summary>
		public cfs_pidp_data current = new cfs_pidp_data();

		protected override void CallReadValues()
		{
			// The cast throws InvalidCastException if the row at the cursor is another type. If
			// cfs_pidp_data is a class, current and the stored row are the same object until
			// CallUpdate swaps in a copy.
			this.current = (cfs_pidp_data) this.Rows[this.CurrentRow];
		}

		protected override void CallInsertNew()
		{
			cfs_pidp_data temp = new cfs_pidp_data();
			// Inserting at the cursor shifts later rows down: with 5 rows and CurrentRow 2, the
			// new default record takes index 2, the old rows 2 to 4 move to 3 to 5, and the count
			// becomes 6. current is not changed here.
			this.Rows.Insert(this.CurrentRow, temp);
		}

		protected override void CallUpdate()
		{
			// A new record is built so the row slot gets its own instance rather than current
			// itself; only the members assigned below carry over, and anything else keeps the
			// default of a new cfs_pidp_data.
			cfs_pidp_data temp = new cfs_pidp_data();

			temp.pk_name = this.current.pk_name;
			temp.ref_pk = this.current.ref_pk;
			temp.win_type = this.current.win_type;
			temp.pk_id_mode = this.current.pk_id_mode;
			temp.pk_max_x = this.current.pk_max_x;

			temp.loc_win_plus = this.current.loc_win_plus;
			temp.loc_win_minus = this.current.loc_win_minus;

			temp.lower_limit = this.current.lower_limit;
			temp.upper_limit = this.current.upper_limit;

			temp.rt_update_mode = this.current.rt_update_mode;
			temp.rt_update_count = this.current.rt_update_count;

			temp.rel_to_pk = this.current.rel_to_pk;
			temp.rel_to_value = this.current.rel_to_value;
			temp.ret_value = this.current.ret_value;
			temp.channel_no = this.current.channel_no;

			// Indexer assignment replaces an existing slot and does not append, so CurrentRow must
			// point at a row that already exists.
			this.Rows[this.CurrentRow] = temp;			
		}

		protected override string GetTableName() 
		{ 
			string tableName = "PIDP"; 

			return tableName; 
		}

		public cfs_pidp_data[] GetDataArray()
		{
			// The array is sized from the row count and filled in row order: 3 rows give a
			// length-3 array, and an empty table gives an empty array. Later adds or removes in
			// Rows do not change the returned array.
			cfs_pidp_data[] dataArray = new cfs_pidp_data[this.Rows.Count];
			this.Rows.CopyTo(dataArray);
			return dataArray;
		}

		/// <summary>
		/// Left empty, so this table produces no DataTable content.
		/// </summary>
		protected override void CallGetAsDataTable()
		{
		}

		protected override void CallSetFromDataTable()
		{
		}
	}

	#endregion

	#region PKGroup Table
	/// <summary>
	/// Adapter for the table named "PKG", holding cfs_pkg_data records. It is the only one besides
	/// PKTable that rebuilds its rows from the inherited _dataTable.
	/// </summary>
	internal class PKGTable : GenericTable
	{		
		public cfs_pkg_data current = new cfs_pkg_data();

		protected override void CallReadValues()
		{
			this.current = (cfs_pkg_data) this.Rows[this.CurrentRow];
		}

		protected override void CallInsertNew()
		{
			cfs_pkg_data temp = new cfs_pkg_data();
			this.Rows.Insert(this.CurrentRow, temp);
		}

		protected override void CallUpdate()
		{
			// Copies each listed group member from current into a new record that replaces the row
			// at the cursor.
			cfs_pkg_data temp = new cfs_pkg_data();

			temp.gp_no = this.current.gp_no;

			temp.gp_left_x = this.current.gp_left_x;
			temp.gp_left_y = this.current.gp_left_y;
			
			temp.gp_right_x = this.current.gp_right_x;
			temp.gp_right_y = this.current.gp_right_y;

			temp.pk_gp_curv = this.current.pk_gp_curv;

			temp.features = this.current.features;

			temp.start_pk = this.current.start_pk;
			temp.end_pk = this.current.end_pk;

			temp.curv_left_x = this.current.curv_left_x;
			temp.curv_left_y = this.current.curv_left_y;

			temp.curv_right_x = this.current.curv_right_x;
			temp.curv_right_y = this.current.curv_right_y;

			this.Rows[this.CurrentRow] = temp;			
		}

		protected override string GetTableName() 
		{ 
			string tableName = "PKG"; 

			return tableName; 
		}

		public cfs_pkg_data[] GetDataArray()
		{
			cfs_pkg_data[] dataArray = new cfs_pkg_data[this.Rows.Count];
			this.Rows.CopyTo(dataArray);
			return dataArray;
		}

		protected override void CallGetAsDataTable()
		{
		}

		protected override void CallSetFromDataTable()
		{
			// Transfer from data table to pg list
			this.Rows.Clear();
			// Rows is cleared before the loop, so an exception on any DataRow leaves only the
			// records converted before it. Each DataRow becomes one record, in _dataTable order.
			foreach (DataRow row in this._dataTable.Rows)
			{
				cfs_pkg_data tempPg = new cfs_pkg_data();
								
				// Column names carry a "Peak Groups." prefix and must exist in _dataTable. Convert
				// throws InvalidCastException on a DBNull cell and rounds fractional values, so a
				// cell holding 2.5 becomes 2 and 3.5 becomes 4.
				tempPg.gp_no = Convert.ToInt32(row["Peak Groups.GroupNumber"]);

				tempPg.gp_left_x = Convert.ToDouble(row["Peak Groups.GroupLeftX"]);
				tempPg.gp_left_y = Convert.ToDouble(row["Peak Groups.GroupLeftY"]);
				
				tempPg.gp_right_x = Convert.ToDouble(row["Peak Groups.GroupRightX"]);
				tempPg.gp_right_y = Convert.ToDouble(row["Peak Groups.GroupRightY"]);

				tempPg.pk_gp_curv = Convert.ToDouble(row["Peak Groups.PeakGroupCurvature"]);

				// This is a direct unboxing cast, not Convert, so the cell must already hold a
				// value that unboxes to GroupFeaturesValues; otherwise it throws
				// InvalidCastException.
				tempPg.features = (GroupFeaturesValues) row["Peak Groups.Features"];

				tempPg.start_pk = Convert.ToInt32(row["Peak Groups.StartPeak"]);
				tempPg.end_pk = Convert.ToInt32(row["Peak Groups.EndPeak"]);

				tempPg.curv_left_x = Convert.ToDouble(row["Peak Groups.CurveLeftX"]);
				tempPg.curv_left_y = Convert.ToDouble(row["Peak Groups.CurveLeftY"]);
				
				tempPg.curv_right_x = Convert.ToDouble(row["Peak Groups.CurveRightX"]);
				tempPg.curv_right_y = Convert.ToDouble(row["Peak Groups.CurveRightY"]);
				
				this.Rows.Add(tempPg);
			}			 
		}
	}
	#endregion

	#region PKGroup Temporary Table
	/// <summary>
	/// Behaves exactly like PKGTable and adds one more public cfs_pkg_data instance, TRset,
	/// separate from current and Rows.
	/// </summary>
	internal class PKGTempTable : PKGTable
	{
		public cfs_pkg_data TRset = new cfs_pkg_data();
	}
	#endregion

	#region PKMTable
	/// <summary>
	/// Adapter for the table named "PKM", holding cfs_pkm_data records. It has no DataTable
	/// conversion in either direction.
	/// </summary>
	internal class PKMTable : GenericTable
	{
		public cfs_pkm_data current = new cfs_pkm_data();

		protected override void CallReadValues()
		{
			this.current = (cfs_pkm_data) this.Rows[this.CurrentRow];
		}

		protected override void CallInsertNew()
		{
			cfs_pkm_data temp = new cfs_pkm_data();
			this.Rows.Insert(this.CurrentRow, temp);
		}

		protected override void CallUpdate()
		{
			cfs_pkm_data temp = new cfs_pkm_data();
		
			// Only pk_name and pk_max_x are copied back; any other member of the stored record
			// returns to its default on update.
			temp.pk_name = this.current.pk_name;

			temp.pk_max_x = this.current.pk_max_x;

			this.Rows[this.CurrentRow] = temp;			
		}

		protected override string GetTableName() 
		{ 
			string tableName = "PKM"; 
			
			return tableName; 
		}

		public cfs_pkm_data[] GetDataArray()
		{
			cfs_pkm_data[] dataArray = new cfs_pkm_data[this.Rows.Count];
			this.Rows.CopyTo(dataArray);
			return dataArray;
		}

		protected override void CallGetAsDataTable()
		{
		}

		protected override void CallSetFromDataTable()
		{
		}
	}
	#endregion

	#region PKTable
	/// <summary>
	/// Adapter for the table named "PK", holding cfs_pk_data records. It has the widest update copy
	/// in this file.
	/// </summary>
	internal class PKTable : GenericTable
	{		
		public cfs_pk_data current = new cfs_pk_data();

		protected override void CallReadValues()
		{
			this.current = (cfs_pk_data) this.Rows[this.CurrentRow];
		}

		protected override void CallInsertNew()
		{
			cfs_pk_data temp = new cfs_pk_data();
			this.Rows.Insert(this.CurrentRow, temp);
		}

		protected override void CallUpdate()
		{
			// Every member listed below is carried from current into a new record, so a new member
			// added to cfs_pk_data is lost on update unless it is also copied here.
			cfs_pk_data temp = new cfs_pk_data();
			
			temp.pk_no = this.current.pk_no;
			temp.gp_no = this.current.gp_no;

			temp.pk_name = this.current.pk_name;

			temp.pk_left_x = this.current.pk_left_x;
			temp.pk_left_y = this.current.pk_left_y;
			temp.base_left_y = this.current.base_left_y;

			temp.pk_right_x = this.current.pk_right_x;
			temp.pk_right_y = this.current.pk_right_y;
			temp.base_right_y = this.current.base_right_y;

			temp.raw_max_x = this.current.raw_max_x;
			temp.raw_max_y = this.current.raw_max_y;
			temp.raw_hght = this.current.raw_hght;

			temp.features = this.current.features;
			
			temp.stats_avail = this.current.stats_avail;
			temp.stats_warn = this.current.stats_warn;
			
			temp.fit_max_x = this.current.fit_max_x;
			temp.fit_hght = this.current.fit_hght;
			
			temp.width_half = this.current.width_half;
			temp.width_base = this.current.width_base;

			temp.area = this.current.area;

			temp.m1 = this.current.m1;
			temp.m2 = this.current.m2;
			temp.m3 = this.current.m3;
			temp.m4 = this.current.m4;

			temp.col_cap = this.current.col_cap;
			temp.col_eff_half = this.current.col_eff_half;
			temp.col_eff_base = this.current.col_eff_base;

			temp.tail_factor = this.current.tail_factor;
			temp.asymm_ratio = this.current.asymm_ratio;
			temp.res_ratio = this.current.res_ratio;

			temp.id_mth_pk_x = this.current.id_mth_pk_x;
			temp.scaled_pk_x = this.current.scaled_pk_x;

			temp.quant_warn_hght = this.current.quant_warn_hght;
			temp.amt_abs_hght = this.current.amt_abs_hght;
			temp.amt_pc_hght = this.current.amt_pc_hght;
			temp.amt_norm_hght = this.current.amt_norm_hght;
			temp.amt_mod_hght = this.current.amt_mod_hght;

			temp.quant_warn_area = this.current.quant_warn_area;
			temp.amt_abs_area = this.current.amt_abs_area;
			temp.amt_pc_area = this.current.amt_pc_area;
			temp.amt_norm_area = this.current.amt_norm_area;
			temp.amt_mod_area = this.current.amt_mod_area;

			temp.reject_flag = this.current.reject_flag;
			temp.is_istd = this.current.is_istd;
			temp.rel_ret_time = this.current.rel_ret_time;
			temp.ret_value = this.current.ret_value;

			temp.uncorr_area = this.current.uncorr_area;
			temp.corrections = this.current.corrections;
			temp.user_eq_warn = this.current.user_eq_warn;

			temp.amt_mod_user3 = this.current.amt_mod_user3;
			temp.amt_mod_user4 = this.current.amt_mod_user4;
			temp.amt_mod_user5 = this.current.amt_mod_user5;

			temp.purity = this.current.purity;
			temp.spectral_max = this.current.spectral_max;

			temp.conc_area = this.current.conc_area;
			temp.conc_height = this.current.conc_height;

			temp.LeftFitConstant = this.current.LeftFitConstant;
			temp.LeftFitGradient = this.current.LeftFitGradient;
			temp.LeftXHalfMax = this.current.LeftXHalfMax;
			temp.RightFitConstant = this.current.RightFitConstant;
			temp.RightFitGradient = this.current.RightFitGradient;
			temp.RightXHalfMax = this.current.RightXHalfMax;
			temp.PeakFitCoeffs = this.current.PeakFitCoeffs;
			temp.ParentGroupName = this.current.ParentGroupName;
			temp.width_10pc = this.current.width_10pc;

			temp.spectral_max2 = this.current.spectral_max2;
			temp.spectral_max3 = this.current.spectral_max3;
			temp.spectral_max4 = this.current.spectral_max4;
			temp.spectral_max5 = this.current.spectral_max5;
			temp.spectral_max6 = this.current.spectral_max6;
			temp.spectral_max7 = this.current.spectral_max7;
			temp.spectral_max8 = this.current.spectral_max8;
			temp.spectral_max9 = this.current.spectral_max9;
			temp.spectral_max10 = this.current.spectral_max10;
			temp.spectral_max11 = this.current.spectral_max11;
			temp.spectral_max12 = this.current.spectral_max12;
			temp.spectral_max13 = this.current.spectral_max13;
			temp.spectral_max14 = this.current.spectral_max14;
			temp.spectral_max15 = this.current.spectral_max15;

			temp.pgf = this.current.pgf;

			this.Rows[this.CurrentRow] = temp;			
		}

		protected override string GetTableName() 
		{ 
			string tableName = "PK"; 
			
			return tableName; 
		}

		public cfs_pk_data[] GetDataArray()
		{
			cfs_pk_data[] dataArray = new cfs_pk_data[this.Rows.Count];
			this.Rows.CopyTo(dataArray);
			return dataArray;
		}

		protected override void CallGetAsDataTable()
		{
		}

		protected override void CallSetFromDataTable()
		{
			// Transfer from data table to pk list
			this.Rows.Clear();
			// Rows is cleared first, and each DataRow becomes one record in order. Only the
			// columns read below are filled; pk_name, the amounts, the fit and spectral members
			// and the rest keep the defaults of a new cfs_pk_data.
			foreach (DataRow row in this._dataTable.Rows)
			{
				cfs_pk_data temp = new cfs_pk_data();
				
				temp.pk_no = Convert.ToInt32(row["Peaks.PeakNumber"]);
				temp.gp_no = Convert.ToInt32(row["Peaks.GroupNumber"]);
				
				temp.pk_left_x = Convert.ToDouble(row["Peaks.PeakLeftX"]);
				temp.pk_left_y = Convert.ToDouble(row["Peaks.PeakLeftY"]);
				temp.base_left_y = Convert.ToDouble(row["Peaks.BaseLeftY"]);

				temp.pk_right_x = Convert.ToDouble(row["Peaks.PeakRightX"]);
				temp.pk_right_y = Convert.ToDouble(row["Peaks.PeakRightY"]);
				temp.base_right_y = Convert.ToDouble(row["Peaks.BaseRightY"]);

				temp.raw_max_x = Convert.ToDouble(row["Peaks.RawMaxX"]);
				temp.raw_max_y = Convert.ToDouble(row["Peaks.RawMaxY"]);
				temp.raw_hght = Convert.ToDouble(row["Peaks.RawHeight"]);

				// The cell is unboxed directly, so it must already hold a value that unboxes to
				// PeakFeaturesValues.
				temp.features = (PeakFeaturesValues) row["Peaks.Features"];
				
				// Convert.ToUInt32 throws OverflowException for a negative cell value such as -1,
				// and InvalidCastException for DBNull.
				temp.stats_avail = Convert.ToUInt32(row["Peaks.StatisticsAvailable"]);
				temp.stats_warn = Convert.ToUInt32(row["Peaks.StatisticsWarnings"]);
				
				temp.fit_max_x = Convert.ToDouble(row["Peaks.FitMaxX"]);
				temp.fit_hght = Convert.ToDouble(row["Peaks.FitHeight"]);
				
				temp.width_half = Convert.ToDouble(row["Peaks.WidthAtHalfHeight"]);
				temp.width_base = Convert.ToDouble(row["Peaks.WidthAtBase"]);
				temp.width_10pc = Convert.ToDouble(row["Peaks.WidthAt10pc"]);

				temp.area = Convert.ToDouble(row["Peaks.Area"]);

				temp.m1 = Convert.ToDouble(row["Peaks.M1"]);
				temp.m2 = Convert.ToDouble(row["Peaks.M2"]);
				temp.m3 = Convert.ToDouble(row["Peaks.M3"]);
				temp.m4 = Convert.ToDouble(row["Peaks.M4"]);

				temp.col_cap = Convert.ToDouble(row["Peaks.ColumnCapacity"]);
				temp.col_eff_half = Convert.ToDouble(row["Peaks.ColumnEfficiencyAtHalf"]);
				temp.col_eff_base = Convert.ToDouble(row["Peaks.ColumnEfficiencyAtBase"]);

				temp.tail_factor = Convert.ToDouble(row["Peaks.TailingFactor"]);
				temp.asymm_ratio = Convert.ToDouble(row["Peaks.AsymmetryRatio"]);
				temp.res_ratio = Convert.ToDouble(row["Peaks.ResolutionRatio"]);
												
				this.Rows.Add(temp);
			}			 
		}
	}
	#endregion

	#region PKTempTable
	/// <summary>
	/// Same as PKTable, with an extra public cfs_pk_data instance named TRset.
	/// </summary>
	internal class PKTempTable : PKTable
	{
		public cfs_pk_data TRset = new cfs_pk_data();
	}
	#endregion

	#region PKT Table
	/// <summary>
	/// Adapter for the table named "PKT", holding cfs_pkt_data records whose members are totals and
	/// amounts.
	/// </summary>
	internal class PKTTable : GenericTable
	{		
		public cfs_pkt_data current = new cfs_pkt_data();

		protected override void CallReadValues()
		{
			this.current = (cfs_pkt_data) this.Rows[this.CurrentRow];
		}

		protected override void CallInsertNew()
		{
			cfs_pkt_data temp = new cfs_pkt_data();
			this.Rows.Insert(this.CurrentRow, temp);
		}

		protected override void CallUpdate()
		{
			// Copies the count, area, height and the amount members by height, by area and from
			// the user slots into a new record at the cursor.
			cfs_pkt_data temp = new cfs_pkt_data();

			temp.total_id = this.current.total_id;
			temp.num_pks = this.current.num_pks;
			temp.area = this.current.area;
			temp.hght = this.current.hght;

			temp.amt_abs_area = this.current.amt_abs_area;
			temp.amt_pc_area = this.current.amt_pc_area;
			temp.amt_norm_area = this.current.amt_norm_area;
			temp.amt_mod_area = this.current.amt_mod_area;

			temp.amt_abs_hght = this.current.amt_abs_hght;
			temp.amt_pc_hght = this.current.amt_pc_hght;
			temp.amt_norm_hght = this.current.amt_norm_hght;
			temp.amt_mod_hght = this.current.amt_mod_hght;

			temp.amt_mod_user3 = this.current.amt_mod_user3;
			temp.amt_mod_user4 = this.current.amt_mod_user4;
			temp.amt_mod_user5 = this.current.amt_mod_user5;

			this.Rows[this.CurrentRow] = temp;	
		}

		protected override string GetTableName() 
		{ 
			string tableName = "PKT"; 

			return tableName; 
		}

		/// <summary>
		/// Both conversions are left empty, so this table does not exchange data with _dataTable.
		/// </summary>
		protected override void CallGetAsDataTable() {}
		protected override void CallSetFromDataTable() {}

		public cfs_pkt_data[] GetDataArray()
		{
			cfs_pkt_data[] dataArray = new cfs_pkt_data[this.Rows.Count];
			this.Rows.CopyTo(dataArray);
			return dataArray;
		}
	}
	#endregion

	#region PKTTempTable
	/// <summary>
	/// Same as PKTTable, with an extra public cfs_pkt_data instance named TRset.
	/// </summary>
	internal class PKTTempTable : PKTTable
	{
		public cfs_pkt_data TRset = new cfs_pkt_data();
	}
	#endregion

	#region PPA3Table
	/// <summary>
	/// Adapter for the table named "PPA3". It fills Rows from a caller's list instead of a
	/// DataTable.
	/// </summary>
	internal class PPA3Table : GenericTable
	{
		public cfs_ppa3_data current = new cfs_ppa3_data();

		protected override void CallReadValues()
		{
			this.current = (cfs_ppa3_data) this.Rows[this.CurrentRow];
		}

		protected override void CallInsertNew()
		{
			cfs_ppa3_data temp = new cfs_ppa3_data();
			this.Rows.Insert(this.CurrentRow, temp);
		}

		protected override void CallUpdate()
		{
			// Copying is handed to a cfs_ppa3_data constructor that takes current, instead of
			// copying field by field, so what carries over is decided by that constructor.
			this.Rows[this.CurrentRow] = new cfs_ppa3_data(this.current);
		}
		
		protected override string GetTableName() 
		{ 
			string tableName = "PPA3"; 

			return tableName; 
		}

		public cfs_ppa3_data[] GetDataArray()
		{
			cfs_ppa3_data[] dataArray = new cfs_ppa3_data[this.Rows.Count];
			this.Rows.CopyTo(dataArray);
			return dataArray;
		}

		protected override void CallGetAsDataTable()
		{
			
		}

		protected override void CallSetFromDataTable()
		{
			
		}

		/// <summary>
		/// Replaces all rows with the list items, in list order. A null or empty list leaves the
		/// table empty.
		/// </summary>
		public void SetDataArrayFromList(List<cfs_ppa3_data> inArr)
		{
			this.Rows.Clear();
			if (inArr != null)
			{
				int count = inArr.Count;
				for (int i = 0; i < count; i++)
				{
					// The list items are added as they are, not copied.
					this.Rows.Add(inArr[i]);
				}
			}
			// Resets the cursor after the rows change, so the next read starts from the first row
			// of the new contents.
			this.MoveFirst();
		}
	}
	#endregion

	#region PPATable
	/// <summary>
	/// Adapter for the table named "PPA". Like PPA3Table it copies through a constructor, but it
	/// offers no typed array export.
	/// </summary>
	internal class PPATable : GenericTable
	{
		public cfs_ppa_data current = new cfs_ppa_data();

		protected override void CallReadValues()
		{
			this.current = (cfs_ppa_data) this.Rows[this.CurrentRow];
		}

		protected override void CallInsertNew()
		{
			cfs_ppa_data temp = new cfs_ppa_data();
			this.Rows.Insert(this.CurrentRow, temp);
		}

		protected override void CallUpdate()
		{
			this.Rows[this.CurrentRow] = new cfs_ppa_data(this.current);
		}
		
		protected override string GetTableName() 
		{ 
			string tableName = "PPA"; 

			return tableName; 
		}

		protected override void CallGetAsDataTable()
		{
		}

		protected override void CallSetFromDataTable()
		{
		}
	}
	#endregion

	/// <summary>
	/// Record with a single flag, loaded from the ce_correction field of an ADODB recordset.
	/// </summary>
	internal class cfs_procp_data
	{
		private bool _ce_correction = false;

		public bool ce_correction
		{
			get { return this._ce_correction; }
			set { this._ce_correction = value; }
		}

		/// <summary>
		/// Reads the ce_correction field of the recordset's current record into the flag.
		/// </summary>
		public void ReadValues(ADODB.Recordset procpRset)
		{
			try
			{
				object value = procpRset.Fields["ce_correction"].Value;
				// The unboxing cast needs a boxed bool. A DBNull or other type throws
				// InvalidCastException, and so does a missing field name, which fails in the
				// Fields lookup.
				this.ce_correction = (bool) value;
			}
			catch (Exception e)
			{
				// Any failure is written to the console and not rethrown, so the flag keeps its
				// earlier value, which is false for a new instance.
				System.Console.Write(e);
			}
		}
	}

	#region PROCP Table
	/// <summary>
	/// Adapter for the table named "PROCP". It is the only one here that loads rows from the
	/// inherited recordset Rset.
	/// </summary>
	internal class PROCPTable : GenericTable
	{
		public cfs_procp_data current = new cfs_procp_data();

		/// <summary>
		/// Rows must hold cfs_procp_data objects.
		/// </summary>
		protected override void CallReadValues()
		{
			this.current = (cfs_procp_data) this.Rows[this.CurrentRow];
		}

		/// <summary>
		/// Appends one record built from the recordset's current record, so the order of Rows
		/// follows the order in which records are read. A failed field read still appends a record
		/// with the flag false.
		/// </summary>
		protected override void CallReadRecord()
		{
			cfs_procp_data temp = new cfs_procp_data();
			temp.ReadValues(this.Rset);
			this.Rows.Add(temp);
		}

		protected override void CallInsertNew()
		{
			cfs_procp_data temp = new cfs_procp_data();
			this.Rows.Insert(this.CurrentRow, temp);
		}

		protected override void CallUpdate()
		{
			cfs_procp_data temp = new cfs_procp_data();
			// The flag is the only state, so copying it fully reproduces the record in the new
			// instance.
			temp.ce_correction = this.current.ce_correction;
			this.Rows[this.CurrentRow] = temp;
		}

		protected override string GetTableName() 
		{ 
			string tableName = "PROCP"; 

			return tableName; 
		}

		protected override void CallGetAsDataTable(){}
		protected override void CallSetFromDataTable(){}
	}
	#endregion

    #region RIO

	/// <summary>
	/// One raw acquisition point. As a struct it is stored inline in the array, so each slot holds
	/// its own copy of x and y.
	/// </summary>
	struct rio_raw_data
	{
		public rio_raw_data(double _x, double _y)
		{
			this.x = _x;
			this.y = _y;
		}

		public double x;
		public double y;
	}

	/// <summary>
	/// This is the class which represents the RawDataIO file.
	/// It only contains the raw (acquisition) data, information about
	/// zero removal and all calibration data is not stored in these files.
	/// </summary>
	internal class RIO
	{
		/// <summary>
		/// Stays null until InitialiaseRawDataPoints runs, so adding a point first throws
		/// NullReferenceException.
		/// </summary>
		private rio_raw_data[] RawDataPoints;
		/// <summary>
		/// Index of the next free slot. It starts at 0 and is only increased by AddRawDataPoint.
		/// </summary>
		private int currentPoint;

		private int Count()
		{ 
			return (this.RawDataPoints.Length);
		}

		/// <summary>
		/// Method: public void InitialiaseRawDataPoints(int)
		/// Function:
		///		Initialise the dataPoints array to a specific size.
		/// Parameters: 
		///		count - size of the array.
		/// Return value:
		///		None.
		/// </summary>
		public void InitialiaseRawDataPoints(int count)
		{
			// Allocates count default (0, 0) points. currentPoint is not touched, so the next add
			// goes to whatever index it already holds.
			this.RawDataPoints = new rio_raw_data[count];
		}

		/// <summary>
		/// Method: public void AddRawDataPoint(double, double)
		/// Function:
		///		Add a specific raw acquisition data point (x,y) to the array.
		/// Parameters: 
		///		x, y are the doubles representing the coordinates.
		///		
		/// Return value:
		///		None.
		/// </summary>
		public void AddRawDataPoint(double x, double y)
		{
			// Stores at currentPoint and then advances it. With count 2, two adds fill indices 0
			// and 1, and a third throws IndexOutOfRangeException.
			this.RawDataPoints[this.currentPoint++] = new rio_raw_data(x,y);
		}
	}

	#endregion

	#region SCMTable
	/// <summary>
	/// Adapter for the table named "SCM", holding cfs_scm_data records whose members are
	/// per-injection and per-analysis flags.
	/// </summary>
	internal class SCMTable : GenericTable
	{
		public cfs_scm_data current = new cfs_scm_data();

		protected override void CallReadValues()
		{
			this.current = (cfs_scm_data) this.Rows[this.CurrentRow];
		}

		protected override void CallInsertNew()
		{
			cfs_scm_data temp = new cfs_scm_data();
			this.Rows.Insert(this.CurrentRow, temp);
		}

		protected override void CallUpdate()
		{
			// Copies the injection, analysis, report-saving and no-print members from current into
			// a new record at the cursor.
			cfs_scm_data temp = new cfs_scm_data();
			
			temp.inj_sub = this.current.inj_sub;
			temp.inj_integ = this.current.inj_integ;
			temp.inj_ident = this.current.inj_ident;
			temp.inj_cal = this.current.inj_cal;
			temp.inj_quant = this.current.inj_quant;
			temp.inj_rept = this.current.inj_rept;
			temp.inj_exp = this.current.inj_exp;

			temp.ana_cal = this.current.ana_cal;
			temp.ana_quant = this.current.ana_quant;
			temp.ana_rept = this.current.ana_rept;
			temp.ana_exp = this.current.ana_exp;

			temp.inj_specproc = this.current.inj_specproc;

			temp.ana_save_report = this.current.ana_save_report;
			temp.inj_save_report = this.current.inj_save_report;

			temp.ana_no_print = this.current.ana_no_print;
			temp.inj_no_print = this.current.inj_no_print;

			this.Rows[this.CurrentRow] = temp;	
		}

		protected override string GetTableName() 
		{
			string tableName = "SCM"; 
			
			return tableName; 
		}

		protected override void CallGetAsDataTable(){}
		protected override void CallSetFromDataTable(){}
	}
	#endregion

	#region SCMTempTable
	/// <summary>
	/// Same as SCMTable, with an extra public cfs_scm_data instance named TRset.
	/// </summary>
	internal class SCMTempTable : SCMTable
	{
		public cfs_scm_data TRset = new cfs_scm_data();
	}
	#endregion

	#region VCHANNELTable
	/// <summary>
	/// Adapter holding cfs_channel_data records. It copies through a constructor that takes
	/// current.
	/// </summary>
	internal class VCHANNELTable : GenericTable
	{
		public cfs_channel_data current = new cfs_channel_data();

		protected override void CallReadValues()
		{
			this.current = (cfs_channel_data) this.Rows[this.CurrentRow];
		}

		protected override void CallInsertNew()
		{
			cfs_channel_data temp = new cfs_channel_data();
			this.Rows.Insert(this.CurrentRow, temp);
		}

		protected override void CallUpdate()
		{
			this.Rows[this.CurrentRow] = new cfs_channel_data(this.current);
		}

		protected override string GetTableName() 
		{ 
			// The name handed to the base class is "ANA", not one derived from the class name, so
			// this adapter works on the ANA table.
			string tableName = "ANA"; 
			
			return tableName; 
		}
		
		public cfs_channel_data[] GetDataArray()
		{
			cfs_channel_data[] dataArray = new cfs_channel_data[this.Rows.Count];
			this.Rows.CopyTo(dataArray);
			return dataArray;
		}

		protected override void CallGetAsDataTable(){}
		protected override void CallSetFromDataTable(){}
	}
	#endregion

	#region VSAMTable
	/// <summary>
	/// Adapter for the table named "VSAM", holding cfs_vsam_data records. It updates through a
	/// constructor copy and exports rows through GetDataArray.
	/// </summary>
	internal class VSAMTable : GenericTable
	{
		public cfs_vsam_data current = new cfs_vsam_data();

		protected override void CallReadValues()
		{
			this.current = (cfs_vsam_data) this.Rows[this.CurrentRow];
		}

		protected override void CallInsertNew()
		{
			cfs_vsam_data temp = new cfs_vsam_data();
			this.Rows.Insert(this.CurrentRow, temp);
		}

		protected override void CallUpdate()
		{
			// The replacement record comes from cfs_vsam_data's constructor, so which members
			// survive an update is decided by that constructor.
			this.Rows[this.CurrentRow] = new cfs_vsam_data(this.current);
		}

		protected override string GetTableName() 
		{ 
			string tableName = "VSAM"; 
			
			return tableName; 
		}
		
		public cfs_vsam_data[] GetDataArray()
		{
			cfs_vsam_data[] dataArray = new cfs_vsam_data[this.Rows.Count];
			this.Rows.CopyTo(dataArray);
			return dataArray;
		}

		protected override void CallGetAsDataTable(){}
		protected override void CallSetFromDataTable(){}
	}
	#endregion
}
