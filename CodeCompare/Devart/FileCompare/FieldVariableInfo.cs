/*
 * Pairs a FieldDescription with the BlockScope it belongs to. Both values are set once by the
 * constructor through private setters and are exposed only through read-only properties.
 */
namespace Devart.FileCompare
{
	using Microsoft.CodeAnalysis;

	using Microsoft.CodeAnalysis.CSharp;
	using Microsoft.CodeAnalysis.CSharp.Syntax;
	using Microsoft.CodeAnalysis.Text;
	using Devart.Shell.TextCompare;

	public class FieldVariableInfo
	{
		private FieldDescription fieldDescription;
		private BlockScope blockScope;
		/// <summary>
		/// Neither argument is checked, so a null value is stored as is.
		/// </summary>
		public FieldVariableInfo(FieldDescription fieldDescription, BlockScope blockScope)
		{
			this.setFieldDescription(fieldDescription);
			this.setBlockScope(blockScope);
		}
		public FieldDescription FieldDescription
		{
			get { return this.fieldDescription; }
		}
		void setFieldDescription(FieldDescription value)
		{
			this.fieldDescription = value;
		}
		public BlockScope BlockScope
		{
			get { return this.blockScope; }
		}
		void setBlockScope(BlockScope value)
		{
			this.blockScope = value;
		}
	}
}
