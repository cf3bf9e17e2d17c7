/// <summary>
/// Holds one recurrence entry: an optional id and label, a Date2016 day-month value and a recurring
/// flag. The two-argument constructor leaves id and label null. Only DayMonth and IsRecurring can
/// change after construction. Copy builds a new rule from all four values, and GetLabel turns a
/// null label into an empty string.
/// </summary>
internal sealed class RecurrenceRule
	{
		int? id;

		string label;

		Date2016 dayMonth;

		bool isRecurring;

		public RecurrenceRule(Date2016 recurrence, bool recurring)
		{
			this.DayMonth = recurrence;
			this.IsRecurring = recurring;
		}

		public RecurrenceRule(int? ruleId, string ruleLabel, Date2016 recurrence, bool recurring)
		{
			this.id = ruleId;
			this.label = ruleLabel;
			this.DayMonth = recurrence;
			this.IsRecurring = recurring;
		}

		public Date2016 DayMonth
		{
			get
			{
				return this.dayMonth;
			}
			set
			{
				this.dayMonth = value;
			}
		}

		public bool IsRecurring
		{
			get
			{
				return this.isRecurring;
			}
			set
			{
				this.isRecurring = value;
			}
		}

		public RecurrenceRule Copy()
		{
			return new RecurrenceRule(this.id, this.label, this.DayMonth, this.IsRecurring);
		}

		public string GetLabel()
		{
			return this.label ?? string.Empty;
		}
	}
