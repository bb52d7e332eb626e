/*
 * Stores four block colours, starting from the DefaultColors values, and routes every real change
 * through the base class's change notification.
 */
using System.Drawing;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// The colours of the comparison: modified, missing, new and moved blocks. Each setter raises
	/// a change only when the colour really differs.
	/// </summary>
	public class CompareOptions : CompareOptionsBase
	{
		private Color modifiedColor = DefaultColors.DefaultModifiedBlockColor;
		private Color missingColor = DefaultColors.DefaultMissingBlockColor;
		private Color newColor = DefaultColors.DefaultNewBlockColor;
		private Color movedColor = DefaultColors.DefaultMovedBlockColor;

		public Color ModifiedColor
		{
			get { return this.modifiedColor; }
			set { this.SetColor(ref this.modifiedColor, value); }
		}

		public Color MissingColor
		{
			get { return this.missingColor; }
			set { this.SetColor(ref this.missingColor, value); }
		}

		public Color NewColor
		{
			get { return this.newColor; }
			set { this.SetColor(ref this.newColor, value); }
		}

		public Color MovedColor
		{
			get { return this.movedColor; }
			set { this.SetColor(ref this.movedColor, value); }
		}

		/// <summary>
		/// Base fields are copied first; when other is not a CompareOptions, only those are copied.
		/// Called from Assign, the setters' changes are batched into one OptionChanged at
		/// EndUpdate.
		/// </summary>
		protected override void AssignInternal(CompareOptionsBase other)
		{
			base.AssignInternal(other);
			CompareOptions options = other as CompareOptions;
			if (options != null)
			{
				this.ModifiedColor = options.ModifiedColor;
				this.MissingColor = options.MissingColor;
				this.NewColor = options.NewColor;
				this.MovedColor = options.MovedColor;
			}
		}

		private void SetColor(ref Color field, Color value)
		{
			// ToArgb ignores a colour's name, so Color.Red and Color.FromArgb(255, 0, 0) count as
			// equal here and raise no change, though == would call them different.
			if (field.ToArgb() == value.ToArgb())
				return;
			field = value;
			this.OnOptionChanged();
		}
	}
}
