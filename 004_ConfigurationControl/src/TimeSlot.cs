/*
 * Stores one time slot's name, minute count, category, weekday, optional note and optional
 * reminder, and renders it as text. ToString gives a one-line summary. BuildDetailedText and
 * BuildShortText build longer descriptions with localized labels. The note and reminder parts
 * appear only when their flags are set, whatever their text fields hold.
 */
using System;
using System.Text;
using BraleNix.Config;

internal sealed class TimeSlot : ICloneable
	{
		string name;

		int minutes;

		string category;

		bool hasReminder;

		string reminderText;

		DayOfWeek day;

		string note;

		bool hasNote;

		public TimeSlot()
		{
		}

		public string GetName()
		{
			return this.name;
		}

		public void SetName(string value)
		{
			this.name = value;
		}

		public int GetMinutes()
		{
			return this.minutes;
		}

		public void SetMinutes(int value)
		{
			this.minutes = value;
		}

		public string GetCategory()
		{
			return this.category;
		}

		public void SetCategory(string value)
		{
			this.category = value;
		}

		public bool HasReminder()
		{
			return this.hasReminder;
		}

		public void SetHasReminder(bool value)
		{
			this.hasReminder = value;
		}

		public string GetReminderText()
		{
			return this.reminderText;
		}

		public void SetReminderText(string value)
		{
			this.reminderText = value;
		}

		public DayOfWeek GetDay()
		{
			return this.day;
		}

		public void SetDay(DayOfWeek value)
		{
			this.day = value;
		}

		public string GetNote()
		{
			return this.note;
		}

		public void SetNote(string value)
		{
			this.note = value;
		}

		public bool HasNote()
		{
			return this.hasNote;
		}

		public void SetHasNote(bool value)
		{
			this.hasNote = value;
		}

		/// <summary>
		/// Minutes are split into hours and remainder, so 135 gives 2 and 15; a negative count
		/// gives negative parts, so -75 gives -1 and -15.
		/// </summary>
		public override string ToString()
		{
			return string.Format(StringTable.bdb(-1942057223), new object[]
			{
				this.GetName(),
				this.GetMinutes() / 60,
				this.GetMinutes() % 60,
				this.GetCategory()
			});
		}

		/// <summary>
		/// The name, time and category parts are always written. Each part uses the same
		/// label-value template except the time, which has its own template for hours and minutes.
		/// </summary>
		public string BuildDetailedText()
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendFormat(StringTable.bdb(-1942057257), CultureResources.GetString(StringTable.bdb(-1942057273)), this.GetName());
			builder.AppendFormat(StringTable.bdb(-1942057294), CultureResources.GetString(StringTable.bdb(-1942057300)), this.GetMinutes() / 60, this.GetMinutes() % 60);
			builder.AppendFormat(StringTable.bdb(-1942057257), CultureResources.GetString(StringTable.bdb(-1942057316)), this.GetCategory());
			if (this.HasNote())
			{
				builder.AppendFormat(StringTable.bdb(-1942057257), CultureResources.GetString(StringTable.bdb(-1942057358)), this.GetNote());
			}
			if (this.HasReminder())
			{
				builder.AppendFormat(StringTable.bdb(-1942057257), CultureResources.GetString(StringTable.bdb(-1942057372)), this.GetReminderText());
			}
			return builder.ToString();
		}

		/// <summary>
		/// Leads with the time and name in one template, then writes the same category, note and
		/// reminder parts as BuildDetailedText.
		/// </summary>
		public string BuildShortText()
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendFormat(StringTable.bdb(-1942057388), this.GetMinutes() / 60, this.GetMinutes() % 60, this.GetName());
			builder.AppendFormat(StringTable.bdb(-1942057257), CultureResources.GetString(StringTable.bdb(-1942057316)), this.GetCategory());
			if (this.HasNote())
			{
				builder.AppendFormat(StringTable.bdb(-1942057257), CultureResources.GetString(StringTable.bdb(-1942057358)), this.GetNote());
			}
			if (this.HasReminder())
			{
				builder.AppendFormat(StringTable.bdb(-1942057257), CultureResources.GetString(StringTable.bdb(-1942057372)), this.GetReminderText());
			}
			return builder.ToString();
		}

		/// <summary>
		/// Builds a new instance through the setters; its string fields share the same immutable
		/// instances as the source.
		/// </summary>
		public object Clone()
		{
			TimeSlot slot = new TimeSlot();
			slot.SetHasReminder(this.HasReminder());
			slot.SetHasNote(this.HasNote());
			slot.SetNote(this.GetNote());
			slot.SetReminderText(this.GetReminderText());
			slot.SetCategory(this.GetCategory());
			slot.SetName(this.GetName());
			return slot;
		}
	}
