
/*
 * Tracks a boolean's committed value against a pending edit. The Should* properties tell whether
 * the pending change turns it on or off, and Apply makes CurrentValue the new baseline.
 */
namespace WELVALIA.Management.ADUC
{
	public class BooleanChangeHelper
	{
		bool _originalValue;

		public BooleanChangeHelper(bool originalValue)
		{
			_originalValue = originalValue;
			CurrentValue = originalValue;
		}

		public bool OriginalValue
		{
			get { return _originalValue; }
		}

		public bool CurrentValue { get; set; }

		public bool ShouldEnable
		{
			get { return !_originalValue && CurrentValue; }
		}

		public bool ShouldDisable
		{
			get { return _originalValue && !CurrentValue; }
		}

		public bool HasChanged
		{
			get { return _originalValue != CurrentValue; }
		}

		/// <summary>
		/// After Apply, HasChanged, ShouldEnable and ShouldDisable all read false until
		/// CurrentValue is changed again.
		/// </summary>
		public void Apply()
		{
			_originalValue = CurrentValue;
		}
	}
}
