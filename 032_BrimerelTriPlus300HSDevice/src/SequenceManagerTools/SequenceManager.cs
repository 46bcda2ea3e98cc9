/*
 * Tracks the waiting and running samples of a sequence and groups the leading ones into a
 * subsequence: consecutive blocks that share one method, use distinct vials and repeat each vial
 * the same number of times. InitializeSequencePreflight must supply the inject handler first,
 * because SetSequencePreflight reads it while adding or updating one entry per sample, after
 * dropping entries no longer in the subsequence, and then recomputes the subsequence.
 * PrepareForRun consumes the head entry when it is the running sample and raises SkipVialInError
 * for vials recorded in error, and DoRun starts the analysis on the state machine at the
 * subsequence's first sample. The aborted-vial marker links the error raised for one vial to its
 * clearing when the next vial begins.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Mivotor.Chromeleon.Symbols;
using Brimerel.TriPlus300HS.Device.Properties;
using Brimerel.TriPlus300HS.Device.TriPlus300HSStateMachine;

namespace Brimerel.TriPlus300HS.Device.SequenceManagerTools
{
	/// <summary>
	/// Manage samples and subsequences during a sequence
	/// 
	/// This object contains a list of all samples in one sequence with a state Running or Waiting, 
	/// inside the DM, and a list of subsequences.
	/// The subsequence is defined by :
	/// 	- the same parameters to process the sample (same method),
	/// 	- the same vials (vial order can be different)
	/// 
	/// </summary>
	/// <remarks>
	/// Usage :
	///		First, call <see cref="SequenceManager.SetSequencePreflight">SetSequencePreflight</see> to set the Sequence object containing all samples.
	/// 	And call <see cref="SequenceManager.InitializeSequencePreflight">InitializeSequencePreflight</see> before calling
	/// 	<see cref="SequenceManager.UpdateSequenceManager(ISamplePreflight)">UpdateSequenceManager</see>,
	/// 	to retrieve all new samples with state Running or Waiting,
	/// 	determine a subsequence with the same parameters to process the sample (same method), and the same vials
	///		and to fill out the position of the first and last sample of this subsequence.
	/// 	
	/// Call <see cref="SequenceManager.PrepareForRun">PrepareForRun</see> at the beginning of the prepare method.
	///
	/// Call <see cref="SequenceManager.DoRun">DoRun</see> at the beginning of the Run method. 
	/// 
	/// </remarks>
    public class SequenceManager
    {
		#region Fields

		/// <summary>
		/// Set by SetSequencePreflight; DoRun, IsLastRepetitionForTheCurrentVial and
		/// IsLastIndexOfSubsequence dereference it without a check, so it must be set before they
		/// run.
		/// </summary>
		private ISequencePreflight mCurrentSequence;
		private readonly ITriPlus300HSStateMachineProxy mStateMachineProxy;

		/// <summary>
		/// Contains samples in the current subsequence.
		/// </summary>
		/// <seealso cref="ComputeNewSubsequence"/>
		/// <seealso cref="FindVialAndMethodRepetitionNumberFromIndex"/>
		private readonly Subsequence mSubsequence;

		/// <summary>
		/// List of samples in the Sequence Preflight
		/// </summary>
		private List<SampleEntry> mSamplePreflightList;

		/// <summary>
		/// UpdateSequenceManager reads its position property and inject command, so it must be set
		/// before SetSequencePreflight is called.
		/// </summary>
		private IInjectHandler mInjectHandler;

		#endregion

		#region Methods

		/// <summary>
		/// With pending line indices 5 to 10 on vials A A B B C C and one method, the block size is
		/// 2, EndIndex becomes 6, then FindSubsequenceVialList adds B and C and moves EndIndex to 8
		/// and then 10.
		/// </summary>
		private void ComputeNewSubsequence()
		{
			if (mSamplePreflightList != null && mSamplePreflightList.Count > 0)
			{
				int firstIndexOfSubsequence = mSamplePreflightList[0].SequenceLineIndex;
				var currentMethod = new MethodComparer(mSamplePreflightList[0].ProgramSteps);

				// An existing subsequence is kept while the head sample lies inside it; after
				// ReinitializeSubsequence the range is -1 to -1, so any non-negative index starts
				// a new one.
				if (firstIndexOfSubsequence < mSubsequence.StartIndex || firstIndexOfSubsequence > mSubsequence.EndIndex)
				{
					mSubsequence.ReinitializeSubsequence();
					mSubsequence.StartIndex = firstIndexOfSubsequence;
					mSubsequence.Repetition = FindVialAndMethodRepetitionNumberFromIndex(0, currentMethod);
					mSubsequence.AddSample(mSamplePreflightList[0], true);
					// The block size is at least 1, so element Repetition - 1 always exists and
					// marks the last repeat of the first vial.
					mSubsequence.EndIndex = mSamplePreflightList[mSubsequence.Repetition - 1].SequenceLineIndex;

					mVialAborted = -1;
					FindSubsequenceVialList(currentMethod);
					// Registers the first vial's remaining repeats by moniker without adding the
					// vial again; AddSample skips monikers already present.
					foreach (SampleEntry sampleEntry in mSamplePreflightList.GetRange(0, mSubsequence.Repetition > 0 ? mSubsequence.Repetition : 1))
					{
						mSubsequence.AddSample(sampleEntry, false);
					}
				}
			}
		}

		/// <summary>
		/// Walks block by block in steps of Repetition and stops at a block with a different repeat
		/// count, a different method, a vial already listed, a sample with an unset value, or the
		/// end of the list; with vials A A B C C the B block has count 1, so only A remains.
		/// </summary>
		private void FindSubsequenceVialList(MethodComparer currentMethod)
		{
			var repetitionIndex = mSubsequence.Repetition;
			var repetitionVial = mSubsequence.Repetition;
			for (int i = repetitionIndex; repetitionVial == mSubsequence.Repetition && i < mSamplePreflightList.Count && currentMethod.Matches(mSamplePreflightList[i].ProgramSteps) && !mSubsequence.VialList.Contains(mSamplePreflightList[i].Position) && !IsMdoMethod(mSamplePreflightList[i]); i += repetitionVial)
			{
				repetitionVial = FindVialAndMethodRepetitionNumberFromIndex(i, currentMethod);
				if (repetitionVial == mSubsequence.Repetition)
				{
					mSubsequence.AddSample(mSamplePreflightList[i], true);
					// The count came from scanning the list, so i + repetitionVial - 1 is always a
					// valid index.
					mSubsequence.EndIndex = mSamplePreflightList[i + repetitionVial - 1].SequenceLineIndex;
				}
			}
		}

		/// <summary>
		/// Counts how many samples from index onward share its vial, match the method and have no
		/// unset values; the sample at index itself is not checked, so the result is at least 1.
		/// </summary>
		private int FindVialAndMethodRepetitionNumberFromIndex(int index, MethodComparer currentMethod)
		{
			int numberOfSamplesByThisMethod = 1;
			int currentVial = mSamplePreflightList[index].Position;
			for (int i = index + 1; i < mSamplePreflightList.Count; i++)
			{
				if(mSamplePreflightList[i].Position != currentVial || !currentMethod.Matches(mSamplePreflightList[i].ProgramSteps) || IsMdoMethod(mSamplePreflightList[i]))
				{
					return numberOfSamplesByThisMethod;
				}
				numberOfSamplesByThisMethod++;
			}
			return  numberOfSamplesByThisMethod;
		}

		/// <summary>
		/// Treats a null entry, null steps, or any property assignment whose int or double value is
		/// unset as a sample that ends a block; ComputeNewSubsequence does not apply this check to
		/// the head sample.
		/// </summary>
		private bool IsMdoMethod(SampleEntry sampleEntry)
		{
			if (sampleEntry == null || sampleEntry.ProgramSteps == null)
			{
				return true;
			}

			foreach (object currentStep in sampleEntry.ProgramSteps)
			{
				var propertyAssignmentStep = currentStep as IPropertyAssignmentStep;
				if (propertyAssignmentStep != null)
				{
					var intPropertyValue = propertyAssignmentStep.Value as IIntPropertyValue;
					var doublePropertyValue = propertyAssignmentStep.Value as IDoublePropertyValue;
					if (intPropertyValue != null && !intPropertyValue.Value.HasValue)
					{
						return true;
					}
					if (doublePropertyValue != null && !doublePropertyValue.Value.HasValue)
					{
						return true;
					}
				}				
			}

			return false;
		}
		
		private string BuildSequenceMessage()
		{
			var message = new StringBuilder();
			message.AppendLine(Resources.RunningSamples);
			message.Append(Resources.Vials);
			for (int i = 0; i < mSubsequence.VialList.Count; i++)
			{
				message.Append(mSubsequence.VialList[i] + " ");
			}
			message.AppendLine();
			message.Append(Resources.Repetition);
			message.Append(mSubsequence.Repetition);
			message.AppendLine();
			message.Append(Resources.FirstIndexOfSubsequence);
			message.Append(mSubsequence.StartIndex);
			message.AppendLine();
			message.Append(Resources.LastIndexOfSubsequence);
			message.Append(mSubsequence.EndIndex);
			message.AppendLine();
			message.Append(Resources.CurrentIndex);
			message.Append(mCurrentSequence.RunningSample.Number);
			return message.ToString();
		}
		#endregion		
		#region public Members

		#region Constructors
		/// <summary>
		/// Initialize a new sequence / subsequence manager
		/// </summary>
		public SequenceManager(ITriPlus300HSStateMachineProxy stateMachineProxy)
		{
			mStateMachineProxy = stateMachineProxy;
			mSubsequence = new Subsequence();
			mSamplePreflightList = new List<SampleEntry>();
			SubsequenceInProgress = false;
		}
		#region Methods
		/// <summary>
		/// Initialize an preflight list to a new one.
		/// </summary>
		public void InitializeSequencePreflight(IInjectHandler injectHandler)
		{
			// Only the pending list is cleared; the current subsequence and its range are kept.
			mSamplePreflightList.Clear();
			mInjectHandler = injectHandler;
		}

		#endregion Methods

		/// <summary>
		/// 		Adds the sample to the list of samples with a state Running or Waiting, or updates it if already present.
		/// </summary>
		/// <seealso cref="ComputeNewSubsequence"/>
		private void UpdateSequenceManager(ISamplePreflight samplePreflight)
		{
			// The position starts as the sample's position text parsed as an integer, which throws
			// FormatException if it is not one; a later position assignment or inject command
			// overrides it.
			int position = int.Parse(samplePreflight.Position, CultureInfo.InvariantCulture);
			foreach (object currentStep in samplePreflight.RunContext.ProgramSteps)
			{
				var propertyAssignmentStep = currentStep as IPropertyAssignmentStep;
				var command = currentStep as ICommandStep;
				if (propertyAssignmentStep != null && propertyAssignmentStep.Property == mInjectHandler.PositionProperty)
				{
					var intPropertyValue = propertyAssignmentStep.Value as IIntPropertyValue;
					if (intPropertyValue != null)
					{
						if (intPropertyValue.Value != null)
						{
							position = intPropertyValue.Value.Value;
						}
					}
				}
				if (command != null && command.Command == mInjectHandler.InjectCommand)
				{
					IParameter parameter = command.Command.FindParameter("Position");
					// Any missing piece of the inject command's Position parameter ends the scan,
					// so steps after the inject command are never examined.
					if (parameter == null) break;
					var intParameter = parameter as IIntParameter;
					if (intParameter == null)break;
					var parameterValue = command.ParameterValue(intParameter) as IIntParameterValue;
					if (parameterValue == null) break;
					if (parameterValue.Value == null) break;
					position = parameterValue.Value.Value;
					break;
				}
			}

			// Entries are matched by local URL with an invariant-culture, case-sensitive
			// comparison, so a sample already present is updated in place instead of duplicated.
			var sampleEntry = mSamplePreflightList.Find(elem => (elem != null)
				&& (string.Compare(elem.localSampleUrl, samplePreflight.LocalUrl, StringComparison.InvariantCulture) == 0));

			if (sampleEntry != null)
			{
				sampleEntry.Update(samplePreflight.Number, position, samplePreflight.RunContext.CustomData, samplePreflight.RunContext.ProgramSteps);
			}
			else
			{
				mSamplePreflightList.Add(new SampleEntry(position, samplePreflight));
			}
		}

		public void FinalizeSequencePreflight()
		{
			ComputeNewSubsequence();
		}

		/// <returns>true if the running sample is the last repetition for the current vial</returns>
		public bool IsLastRepetitionForTheCurrentVial()
		{
			// With StartIndex 5 and Repetition 2, sample 6 gives (6 - 5 + 1) % 2 = 0, true, and
			// sample 7 gives 1, false; after ReinitializeSubsequence, Repetition is -1, so every
			// sample gives true.
			return (mCurrentSequence.RunningSample.Number - mSubsequence.StartIndex + 1) % mSubsequence.Repetition == 0;
		}

		/// <summary>
		/// Get the sequence
		/// </summary>
		public void SetSequencePreflight(ISequencePreflight currentSequence)
		{
			mCurrentSequence = currentSequence;

			if (mCurrentSequence != null && mCurrentSequence.Entries != null)
			{
				// Pruning happens before the re-add loop, so entries for samples removed from the
				// sequence disappear while samples still present are added back from the loop.
				RemoveAllSamplesNotInPreparation();

				foreach (IBatchEntryPreflight currentBatchEntry in mCurrentSequence.Entries)
				{
					if (currentBatchEntry != null)
					{
						var samplePreflight = currentBatchEntry as ISamplePreflight;
						if (samplePreflight != null)
						{
							UpdateSequenceManager(samplePreflight);
						}
					}
				}
				FinalizeSequencePreflight();
			}
		}

	    /// <summary>	
	    /// Called by Prepare() method.
	    /// </summary>
	    public void PrepareForRun()
	    {
	        ComputeNewSubsequence();

	        if (mCurrentSequence != null)
	        {
		        if (mSubsequence.EndIndex != -1 && mSubsequence.EndIndex != mSubsequence.StartIndex)
		        {
			        // Converts the subsequence end from a sample number to an entry index:
			        // EndIndex 10, running number 7 and running index 3 give 6; skipped when the
			        // subsequence holds a single sample.
			        mCurrentSequence.LastPreparingIndex = mSubsequence.EndIndex - mCurrentSequence.RunningSample.Number + mCurrentSequence.RunningIndex;
		        }

		        // The head entry is consumed only when it is the running sample, so repeated
		        // Prepare calls for the same sample do not consume more than one entry.
		        if (mSamplePreflightList.Count > 0 && mSamplePreflightList[0].SequenceLineIndex == mCurrentSequence.RunningSample.Number) 
				{
					var previousVial = mSubsequence.VialInProgress;
					mSubsequence.VialInProgress = mSamplePreflightList[0].Position;

					// The previous vial's error is cleared before the current vial is checked, so
					// an error stays active across all repeats of that vial and is removed only
					// when the vial changes.
					ClearPreviousMissingVialIfNecessary(previousVial, mSubsequence.VialInProgress);
					CheckMissingVialOnCurrentSample(mSubsequence.VialInProgress, true);
					mSubsequence.RemoveSample(mSamplePreflightList[0]);
					mSamplePreflightList.RemoveAt(0);
				}
	        }
	    }

		private void ClearPreviousMissingVialIfNecessary(int previousVial, int currentVial)
		{
			// Only the oldest error entry is removed, and only when the vial that raised the skip
			// has just been left.
			if (mVialAborted == previousVial && previousVial != currentVial)
			{
				mSubsequence.RemoveFirstVialInError();
				mVialAborted = -1;				
			}
		}

		/// <summary>
		/// Remove all samples which have states WAITING or RUNNING but which are not in the preperation ( this case happens when samples are
		/// removed from sequence )
		/// </summary>
		/// 
		/// <remarks>
		/// This method is called when the sequence is set.
		/// </remarks>
		private void RemoveAllSamplesNotInPreparation()
		{
			if (mSubsequence != null) 
			{
				mSamplePreflightList.RemoveAll(elem=> !mSubsequence.IsSampleInSubSequence(elem));
			}
		}

		public string DoRun()
		{
			// The analysis starts only on the subsequence's first sample; later samples only
			// update SubsequenceInProgress, which becomes false on the last one.
			if (mCurrentSequence.RunningSample.Number == mSubsequence.StartIndex)
			{
				mStateMachineProxy.StartAnalysis(mSubsequence);
			}

			SubsequenceInProgress = mCurrentSequence.RunningSample.Number != mSubsequence.EndIndex;

			return BuildSequenceMessage();
		}

		public bool SubsequenceInProgress { get; private set; }

		public int VialInProgress
		{
			get { return mSubsequence.VialInProgress; }
		}

		internal void AbortSubsequence()
		{
			SubsequenceInProgress = false;
			mSubsequence.ReinitializeSubsequence();
		}

		/// <summary>
		/// The error is recorded first, so the re-check of the vial in progress finds it and raises
		/// SkipVialInError with the follow-up flag false.
		/// </summary>
		internal void SetVialInErrorAndErrorMessage(int errorVialNumber, string errorMessage)
		{
			mSubsequence.SetVialInErrorAndErrorMessage(errorVialNumber, errorMessage);
			CheckMissingVialOnCurrentSample(mSubsequence.VialInProgress, false);
		}

		private void CheckMissingVialOnCurrentSample(int vialNumber, bool followUpMissingVialError)
		{
			if (mSubsequence.IsVialInErrorForRunNumber(vialNumber))
			{
				OnSkipVialInError(vialNumber, mSubsequence.GetErrorMessage(), followUpMissingVialError);
			}
		}

		/// <summary>
		/// Vial for which the last skip was raised; -1 means none.
		/// </summary>
		private int mVialAborted = -1;

		public event EventHandler<VialInErrorEventArgs> SkipVialInError;

		/// <summary>
		/// The marker is set even when nothing subscribes, so the later clearing logic still runs.
		/// </summary>
		private void OnSkipVialInError(int errorVialNumber, string errorMessage, bool followUpMissingVialError)
		{
			if (SkipVialInError != null)
			{
				SkipVialInError(this, new VialInErrorEventArgs(errorVialNumber, errorMessage, followUpMissingVialError));
			}

			mVialAborted = errorVialNumber;
		}

		public void SequenceEnded()
		{
			mSamplePreflightList.Clear();
			mSubsequence.ReinitializeSubsequence();
			mVialAborted = -1;
		}

		public bool IsLastIndexOfSubsequence()
		{
			return mCurrentSequence.RunningSample.Number == mSubsequence.EndIndex;
		}

		public int GetSampleIndexOfCurrentSubSequence(int vialNumber)
		{
            // Sample indices come from the sequence's preparing range, and the vial must belong to
            // the current subsequence; a missing range or an unknown vial gives -1.
            if (mSubsequence.VialList.Contains(vialNumber) && mCurrentSequence != null && mSamplePreflightList != null && mCurrentSequence.FirstPreparingIndex != null && mCurrentSequence.LastPreparingIndex != null)
			{
				try
                {
                    for (int idx = (int)mCurrentSequence.FirstPreparingIndex; idx <= mCurrentSequence.LastPreparingIndex; idx++)
					{
						// Each entry is looked up in the pending list by URL ignoring case; any
						// exception during the scan is swallowed and gives -1.
						SampleEntry sampleEntry = mSamplePreflightList.Find(elem => string.Compare(elem.localSampleUrl, mCurrentSequence.Samples[idx].LocalUrl, StringComparison.InvariantCultureIgnoreCase) == 0);
						if (sampleEntry != null && sampleEntry.Position == vialNumber)
						{
							return idx;
						}
					}
				}
				catch (Exception)
				{
				}
            }
			return -1;
		}

		/// <summary>
		/// Like GetSampleIndexOfCurrentSubSequence but collects every matching index; it returns an
		/// empty array when none match and null when a guard fails or the scan throws.
		/// </summary>
		public int[] GetSampleIndicesOfOverlappingMheSamples(int vialNumber)
        {
            if (mSubsequence != null && mSubsequence.VialList.Contains(vialNumber) && mCurrentSequence != null)
			{
                if (mCurrentSequence.FirstPreparingIndex != null)
                {
                    if (mCurrentSequence.LastPreparingIndex != null)
                    {
			            try
			            {
                            List<int> indicesOfOverlappingMheSamples = new List<int>();
                            for (int idx = (int)mCurrentSequence.FirstPreparingIndex; idx <= (int)mCurrentSequence.LastPreparingIndex; idx++)
				            {
					            SampleEntry sampleEntry = mSamplePreflightList.Find(elem => string.Compare(elem.localSampleUrl, mCurrentSequence.Samples[idx].LocalUrl, StringComparison.InvariantCultureIgnoreCase) == 0);
					            if (sampleEntry != null && sampleEntry.Position == vialNumber)
					            {
                                    indicesOfOverlappingMheSamples.Add(idx);
					            }
				            }
                            return indicesOfOverlappingMheSamples.ToArray();
			            }
			            catch (Exception)
			            {
			            }
                    }
                }
            } 
			return null;
		}

		#endregion

		#endregion	
    }
}
