using System;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents
{
	/// <summary>
	/// Writes a "StartEquilibration" command to the method
	/// </summary>
	public class EquilibrationTask : ISmartXTask
	{
		private const string StartEquilibrationCommand = "StartEquilibration";
		private const string EquilibrationProperty = "Equilibration";

		private ISmartXSettingsNode m_Settings;
		private SymbolSelector m_ChannelSelector;
		/// <summary>
		/// Only one of m_Channel and m_ChannelSelector is set, depending on which constructor was
		/// used.
		/// </summary>
		private ISymbol m_Channel;

		/// <summary>
		/// Initializes a new instance of the class <see cref="EquilibrationTask"/>. Uses the given
		/// <paramref name="channel"/> for the StartEquilibration command (it's not selectable in the UI)
		/// </summary>
		public EquilibrationTask(ISmartX smartX, ISmartXSettingsNode settings, ISymbol channel)
		{
			if (smartX == null)
			{
				throw new ArgumentNullException(nameof(smartX));
			}
			if (settings == null)
			{
				throw new ArgumentNullException(nameof(settings));
			}
			if (channel == null)
			{
				throw new ArgumentNullException(nameof(channel));
			}
			
			m_Channel = channel;
			m_Settings = settings;
		}

		/// <summary>
		/// Indicates whether this task can be used, with the given channel.
		/// </summary>
		/// <param name="channelSymbol">Symbol of the channel.</param>
		public static bool CanUseTask(ISymbol channelSymbol)
		{
			// Both members are required. The command is written as a step, and the Equilibration
			// property feeds the system wait.
			return GetStartEquilibrationCommand(channelSymbol) != null && GetEquilibrationProperty(channelSymbol) != null;
		}

		/// <summary>
		/// Initializes a new instance of the class <see cref="EquilibrationTask"/>. Uses the given
		/// <paramref name="channelSelector"/> for the StartEquilibration command
		/// </summary>
		public EquilibrationTask(ISmartX smartX, ISmartXSettingsNode settings, SymbolSelector channelSelector)
		{
			if (smartX == null)
			{
				throw new ArgumentNullException(nameof(smartX));
			}
			if (settings == null)
			{
				throw new ArgumentNullException(nameof(settings));
			}
			if (channelSelector == null)
			{
				throw new ArgumentNullException(nameof(channelSelector));
			}
	
			m_ChannelSelector = channelSelector;
			m_Settings = settings;
		}

		private static ICommand GetStartEquilibrationCommand(ISymbol channel)
		{
			return channel.Child(StartEquilibrationCommand) as ICommand;
		}

		private static INumericProperty GetEquilibrationProperty(ISymbol channel)
		{
			return channel.Child(EquilibrationProperty) as INumericProperty;
		}
		
		/// <summary>
		/// A fixed channel takes precedence over the selector. A selector with no available symbols
		/// yields null, which makes CanCreateSteps false.
		/// </summary>
		private ISymbol GetChannel()
		{
			if (m_Channel != null)
			{
				return m_Channel;
			}
			if (m_ChannelSelector != null && m_ChannelSelector.AreSymbolsAvailable)
			{
				return m_ChannelSelector.SelectedSymbol;
			}
			return null;
		}

		/// <summary>
		/// <see cref="ISmartXTask"/>
		/// </summary>
		public void OnDefineStages(SmartXDefineStageArgs args)
		{
			args.RegisterStage(SmartStartupStage.StartEquilibration, MethodTime.Zero);
			// The system wait gets a compare clause on the channel's Equilibration property. If
			// there is no SystemWait task, nothing is added.
			var requalWaitTask = args.SystemTasks.Find(SystemTaskId.SystemWait) as ICommonWaitTask;
			if (requalWaitTask != null)
			{
				requalWaitTask.AddCompareClause(GetEquilibrationProperty(GetChannel()));
			}
		}

		/// <summary>
		/// <see cref="ISmartXTask"/>
		/// </summary>
		public void OnCreateSteps(SmartXCreateStepsArgs args)
		{
			// The start command is the only step, and it sits at the start of the stage.
			var startCommandStep = args.Method.CreateStep(GetStartEquilibrationCommand(GetChannel()));
			args.Stage.TimeSteps[0].SymbolSteps.Add(startCommandStep);
		}

		/// <summary>
		/// <see cref="ISmartXTask"/>
		/// </summary>
		public bool CanCreateSteps
		{
			get
			{
				var channelSymbol = GetChannel();
				return m_Settings.CanCreateSteps 
					&& channelSymbol != null
					&& CanUseTask(channelSymbol);
			}
		}
	}
}
