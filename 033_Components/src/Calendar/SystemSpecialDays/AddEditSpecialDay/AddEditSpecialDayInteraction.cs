/*
 * Carries a request to open the add/edit special day screen and its outcome back to the caller.
 * The parameterless constructor marks a new entry, and the other targets an existing id. Confirm
 * stores a result and completes; Cancel completes without one.
 */
using Components.Framework.Mvvm.Interactions;

namespace Components.Calendar.SystemSpecialDays.AddEditSpecialDay
{
	internal sealed class AddEditSpecialDayInteraction : ScreenInteraction
	{
		public AddEditSpecialDayInteraction() : base(typeof(IAddEditSpecialDayScreenViewModel))
		{
			IsNew = true;
		}

		public AddEditSpecialDayInteraction(int specialDayId) : base(typeof(IAddEditSpecialDayScreenViewModel))
		{
			SpecialDayId = specialDayId;
		}

		public bool IsNew { get; private set; }
		public bool IsConfirmed { get; set; }
		public int SpecialDayId { get; private set; }

		public AddEditSpecialDayInteractionResult Result { get; private set; }

		internal sealed class AddEditSpecialDayInteractionResult
		{
			public int SpecialDayId { set; get; }
			public string SpecialDayName { set; get; }
		}

		/// <summary>
		/// IsConfirmed and Result are set before Complete is called, and the continuations in
		/// SystemSpecialDaysViewModel read both.
		/// </summary>
		public void Confirm(int specialDayId, string specialDayName)
		{
			IsConfirmed = true;
			Result = new AddEditSpecialDayInteractionResult
			{
				SpecialDayId = specialDayId,
				SpecialDayName = specialDayName
			};
			Complete();
		}

		/// <summary>
		/// Leaves Result null and IsConfirmed untouched, so callers check IsConfirmed before
		/// reading Result.
		/// </summary>
		public void Cancel()
		{
			Complete();
		}
	}
}
