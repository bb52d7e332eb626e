using System;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Base of the comparison option sets: raises OptionChanged on each change, or once after
	/// EndUpdate when changes were made inside BeginUpdate/EndUpdate.
	/// </summary>
	public abstract class CompareOptionsBase : ICloneable
	{
		private int updateCount;
		private bool changedDuringUpdate;
		private object pendingCategory;

		public event CompareOptionsChangeEventHandler OptionChanged;

		public void BeginUpdate()
		{
			this.updateCount++;
		}

		public void EndUpdate()
		{
			if (this.updateCount > 0 && --this.updateCount == 0 && this.changedDuringUpdate)
			{
				this.changedDuringUpdate = false;
				RaiseOptionChanged(this.pendingCategory);
			}
		}

		public void Assign(CompareOptionsBase other)
		{
			BeginUpdate();
			try
			{
				AssignInternal(other);
			}
			finally
			{
				EndUpdate();
			}
		}

		public object Clone()
		{
			CompareOptionsBase copy = (CompareOptionsBase)MemberwiseClone();
			copy.OptionChanged = null;
			copy.updateCount = 0;
			copy.changedDuringUpdate = false;
			return copy;
		}

		protected virtual void AssignInternal(CompareOptionsBase other)
		{
		}

		protected void OnOptionChanged()
		{
			OnOptionChanged(null);
		}

		protected void OnOptionChanged(object category)
		{
			if (this.updateCount > 0)
			{
				// Two different categories in one update are reported as "any".
				this.pendingCategory = this.changedDuringUpdate && this.pendingCategory != category ? null : category;
				this.changedDuringUpdate = true;
				return;
			}
			RaiseOptionChanged(category);
		}

		private void RaiseOptionChanged(object category)
		{
			CompareOptionsChangeEventHandler handler = this.OptionChanged;
			if (handler != null)
				handler(this, new CompareOptionsChangeEventArgs(category));
		}
	}
}
