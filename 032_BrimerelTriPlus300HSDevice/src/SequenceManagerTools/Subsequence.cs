using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Brimerel.TriPlus300HS.Device.SequenceManagerTools
{
	/// <summary>
	/// A sequence in wich samples have the same parameters, and the same method.
	/// </summary>
	public class Subsequence
	{
		#region Private Fields

		/// <summary>
		/// List of the vial in the sequence.
		/// </summary>
		private readonly List<int> mVialList;

		/// <summary>
		/// List of the Vial in which an error occur preparing the vial, 
		/// the sample or the notification.
		/// </summary>
		private readonly List<VialInErrorInformation> mVialInErrorList;

		/// <summary>
		/// List of samples in the sequence.
		/// It is used to remove a sample after it is processed.
		/// </summary>
		private readonly List<string> mSampleMonikers;

		#endregion

		#region Constructors

		/// <summary>
		/// A Subsequence constructor
		/// </summary>
		public Subsequence()
		{
			// VialList is a live read-only view over mVialList. StartIndex, EndIndex and
			// Repetition start at 0 here, not the -1 that ReinitializeSubsequence sets.
			mVialList = new List<int>();
			VialList = new ReadOnlyCollection<int>(mVialList);
			mVialInErrorList = new List<VialInErrorInformation>();
			mSampleMonikers = new List<string>();
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// List of the vials in the subsequence.
		/// </summary>
		public ReadOnlyCollection<int> VialList { get; private set; }

		/// <summary>
		/// Number of time each vial is processed.
		/// Exemple : [1 2 3] ; Repetition = 2 means 1 1 2 2 3 3
		/// </summary>
		public int Repetition { get; set; }

		/// <summary>
		///	Index of the first sample of the sequence (included in the list of samples to process).
		/// </summary>
		public int StartIndex { get; set; }
		/// <summary>
		///	Index of the last sample of the sequence (included in the list of samples to process).
		/// </summary>
		public int EndIndex { get; set; }

		/// <summary>
		/// vial in progress
		/// </summary>
		public int VialInProgress { get; set; }

		#endregion

		#region Public Methods

		#region Private Methods
		/// <summary>
		/// No duplicate check; callers decide whether a vial is new.
		/// </summary>
		private void AddVial(int vialNumber)
		{
			mVialList.Add(vialNumber);
		}


		#endregion

		#endregion

		#region Public Methods

		/// <summary>
		///  A sample is in a subsequence if it has the same method and if it is done with the same list of vials.
		/// </summary>
		///
		public void AddSample(SampleEntry sampleEntry, bool addVialToList)
		{
			// The vial is appended only when addVialToList is set. The moniker is added once per
			// LocalUrl, compared case-sensitively.
			if (sampleEntry != null)
			{
				if (addVialToList)
				{
					AddVial(sampleEntry.Position);
				}
				if (mSampleMonikers != null)
				{
					if (!mSampleMonikers.Exists(elem => ((elem != null)
				                                 && (string.Compare(sampleEntry.localSampleUrl, elem, StringComparison.InvariantCulture) == 0))))
					{
						mSampleMonikers.Add(sampleEntry.localSampleUrl);
					}
				}
			}
		}

		public bool IsSampleInSubSequence(SampleEntry sampleEntry)
		{
			if (sampleEntry == null || mSampleMonikers == null) return false;

			return mSampleMonikers.Exists(elem => (elem != null) && (string.Compare(sampleEntry.localSampleUrl, elem, StringComparison.InvariantCulture) == 0));
		}

		/// <summary>
		/// Determine the number of samples in a subsequence.
		/// </summary>
		/// <returns>Number of element in The mSampleMonikers</returns>
		/// <seealso cref="AddSample">AddSample</seealso>
		public int NumberOfSamples
		{
			get
			{
				if (mSampleMonikers != null)
				{
					return mSampleMonikers.Count;
				}
				return 0;
			}

		}

		/// <summary>
		/// Remove a sample from the Subsequence.
		/// </summary>
		/// <seealso cref="AddSample">AddSample</seealso>
		public void RemoveSample(SampleEntry sampleEntry)
		{
			if (sampleEntry != null)
			{
				if (mSampleMonikers != null)
				{
					if (mSampleMonikers.Count > 0)
					{
						// Removes only the first matching moniker.
						mSampleMonikers.Remove(sampleEntry.localSampleUrl);
					}
				}
			}
		}


		/// <summary>
		/// Réinitialise l'objet SubSequence
		/// </summary>
		public void ReinitializeSubsequence()
		{
			// -1 marks indices, repetition and vial in progress as unset; recorded errors are
			// dropped too.
			mVialList.Clear();
			mVialInErrorList.Clear();
			StartIndex = -1;
			EndIndex = -1;
			Repetition = -1;
			VialInProgress = -1;
			if (mSampleMonikers != null)
			{
				mSampleMonikers.Clear();
			}
		}

		/// <summary>
		/// Store a Vial in an Error Status
		/// </summary>
		public void SetVialInErrorAndErrorMessage(int errorVialNumber, string errorMessage)
		{
			// Appends even if this vial already has an entry.
			mVialInErrorList.Add(new VialInErrorInformation
				                                      {
					                                      ErrorVialNumber = errorVialNumber,
					                                      ErrorMessage = errorMessage
				                                      });
		}

		/// <summary>
		/// True when any recorded error names this vial.
		/// </summary>
		public bool IsVialInErrorForRunNumber(int currentVialNumberInProgress)
		{
			foreach (VialInErrorInformation currentVialInError in mVialInErrorList)
			{
				if (currentVialInError.ErrorVialNumber == currentVialNumberInProgress)
				{
					return true;
				}
			}
			return false;
		}

		internal void RemoveFirstVialInError()
		{
			// Errors are removed oldest first.
			if (mVialInErrorList.Count > 0)
			{
				mVialInErrorList.RemoveAt(0);
			}
		}

		internal string GetErrorMessage()
		{
			// Returns the oldest error's message whatever its vial, or an empty string when none
			// is recorded.
			if (mVialInErrorList.Count > 0)
			{
				return mVialInErrorList[0].ErrorMessage;
			}
			return "";
		}

		#endregion	
	}
}
