/*
 * Holds the parameters for one melody speaker sound. It also records the name of each property
 * whose setter has run, in order of first assignment. Builders can then ask which parameters were
 * set explicitly rather than left at their initial values, or get the set names minus the ones
 * they handle. The three static volumes are distinct negative sentinels that ResolveVolume
 * compares against.
 */
using System;
using System.Collections.Generic;

namespace MivaDex.StarIOExtension
{
	public class SoundSetting
	{
		public static readonly int VolumeOff = -2;
		public static readonly int VolumeMin = -3;
		public static readonly int VolumeMax = -4;

		private List<string> changedParameters = new List<string>();
		private MelodySpeakerSoundStorageArea soundStorageArea;
		private int soundNumber;
		private int volume;
		/// <summary>
		/// Count starts at 1 rather than 0, but is not recorded as changed until its setter runs.
		/// </summary>
		private int count = 1;
		private int delay;
		private int interval;

		public SoundSetting()
		{
		}

		private List<string> ChangedParameters
		{
			get { return changedParameters; }
			set { changedParameters = value; }
		}

		public MelodySpeakerSoundStorageArea SoundStorageArea
		{
			get { return soundStorageArea; }
			set
			{
				soundStorageArea = value;
				this.MarkChanged("SoundStorageArea");
			}
		}

		public int SoundNumber
		{
			get { return soundNumber; }
			set
			{
				soundNumber = value;
				this.MarkChanged("SoundNumber");
			}
		}

		public int Volume
		{
			get { return volume; }
			set
			{
				volume = value;
				this.MarkChanged("Volume");
			}
		}

		public int Count
		{
			get { return count; }
			set
			{
				count = value;
				this.MarkChanged("Count");
			}
		}

		public int Delay
		{
			get { return delay; }
			set
			{
				delay = value;
				this.MarkChanged("Delay");
			}
		}

		public int Interval
		{
			get { return interval; }
			set
			{
				interval = value;
				this.MarkChanged("Interval");
			}
		}

		/// <summary>
		/// Assigning a property marks it even if the value is unchanged. A name is stored only
		/// once, however often it is set.
		/// </summary>
		private void MarkChanged(string parameterName)
		{
			if (!this.ChangedParameters.Contains(parameterName)) {
				this.ChangedParameters.Add(parameterName);
			}
		}

		internal bool IsChanged(string parameterName)
		{
			return this.ChangedParameters.Contains(parameterName);
		}

		internal string[] GetChangedParameters()
		{
			return this.ChangedParameters.ToArray();
		}

		internal string[] ExceptChangedParameter(string parameterName)
		{
			return this.ExceptChangedParameters(new string[] { parameterName });
		}

		/// <summary>
		/// Returns the changed names that are not in parameterNames, keeping their order. Example:
		/// after setting Volume, Count and Delay, excluding Count gives {Volume, Delay}.
		/// </summary>
		internal string[] ExceptChangedParameters(string[] parameterNames)
		{
			List<string> excluded = new List<string>(parameterNames);
			List<string> remaining = new List<string>();

			foreach (string name in this.ChangedParameters) {
				if (!excluded.Contains(name)) {
					remaining.Add(name);
				}
			}

			return remaining.ToArray();
		}
	}
}
