using System;
using System.Windows.Forms;
using Devart.Common.IoC;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// One pane of a compare control: the editor its host supplies, placed in its HostPanel, and
	/// the results of the comparisons with its neighbours.
	/// </summary>
	public abstract class CompareUnit : IDisposable
	{
		private readonly IocServiceProvider serviceProvider;
		private readonly TextCompareControl compareControl;
		private readonly ResultsContainer leftResults = new ResultsContainer();
		private readonly ResultsContainer rightResults = new ResultsContainer();
		private HostPanel hostPanel;
		private IComparableHost host;
		private ITextEditorEx editor;
		private static TextMessageFilter textMessageFilter;

		protected CompareUnit(IocServiceProvider serviceProvider, TextCompareControl compareControl, HostPanel hostPanel)
		{
			this.serviceProvider = serviceProvider;
			this.compareControl = compareControl;
			// Set directly: subclasses override HostPanel and are not constructed yet.
			this.hostPanel = hostPanel;
		}

		/// <summary>The thread's keyboard and mouse input, watched from first use.</summary>
		public static TextMessageFilter TextMessageFilter
		{
			get { return textMessageFilter ?? (textMessageFilter = new TextMessageFilter()); }
		}

		public event EventHandler EditorChanged;

		public event EventHandler EditorRemoving;

		public IocServiceProvider ServiceProvider
		{
			get { return this.serviceProvider; }
		}

		public TextCompareControl CompareControl
		{
			get { return this.compareControl; }
		}

		public virtual HostPanel HostPanel
		{
			get { return this.hostPanel; }
			set
			{
				this.hostPanel = value;
				if (this.host != null)
					this.host.SetParent(this.serviceProvider, value != null ? value.EditorPanel : null);
			}
		}

		/// <summary>Line shown first after the file is compared (0 for the top).</summary>
		public virtual int InitialLine
		{
			get { return 0; }
		}

		public ITextEditorEx Editor
		{
			get { return this.editor; }
		}

		/// <summary>Results of the comparison with the pane before this one.</summary>
		public ResultsContainer LeftResultsContainer
		{
			get { return this.leftResults; }
		}

		/// <summary>Results of the comparison with the pane after this one.</summary>
		public ResultsContainer RightResultsContainer
		{
			get { return this.rightResults; }
		}

		/// <summary>
		/// Drops the current editor and makes a new one through CreateComparableHost; a pane whose
		/// host gives no editor gets an empty stub.
		/// </summary>
		public void CreateEditor()
		{
			RemoveEditor();
			IComparableHost newHost = CreateComparableHost();
			ITextEditorEx newEditor = newHost != null ? newHost.GetEditor() : null;
			this.host = newHost;
			if (newHost is IDiffRendererSupport)
				((IDiffRendererSupport)newHost).Render += Host_Render;
			this.editor = newEditor ?? new EmptyTextEditor();
			if (newHost != null && this.hostPanel != null)
				newHost.SetParent(this.serviceProvider, this.hostPanel.EditorPanel);
			SetupEditor();
			OnEditorChanged();
		}

		public virtual void Dispose()
		{
			RemoveEditor();
		}

		protected abstract IComparableHost CreateComparableHost();

		protected virtual void SetupEditor()
		{
			this.editor.TextChanged += Editor_TextChanged;
			this.editor.ScrollChanged += Editor_ScrollChanged;
			this.editor.Activated += EditorActivated;
		}

		protected virtual void OnEditorChanged()
		{
			EventHandler handler = this.EditorChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		protected virtual void OnEditorRemoving()
		{
			EventHandler handler = this.EditorRemoving;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>Focus in this pane makes it the active one.</summary>
		protected virtual void EditorActivated(object sender, EventArgs e)
		{
			this.compareControl.ActiveUnit = this;
		}

		private void RemoveEditor()
		{
			if (this.editor == null)
				return;
			OnEditorRemoving();
			this.editor.TextChanged -= Editor_TextChanged;
			this.editor.ScrollChanged -= Editor_ScrollChanged;
			this.editor.Activated -= EditorActivated;
			ITextEditorEx oldEditor = this.editor;
			IComparableHost oldHost = this.host;
			this.editor = null;
			this.host = null;
			if (oldHost is IDiffRendererSupport)
				((IDiffRendererSupport)oldHost).Render -= Host_Render;
			if (oldHost != null)
				oldHost.Dispose();
			else
				oldEditor.Dispose();
		}

		private void Editor_TextChanged(ITextEditor sender, TextChangedEventArgs e)
		{
			this.compareControl.OnUnitTextChanged(this);
		}

		private void Editor_ScrollChanged(ITextEditor sender, bool vertical)
		{
			this.compareControl.OnUnitScrolled(this);
		}

		/// <summary>A host whose editor shows no marks itself hands a renderer for the differences.</summary>
		private void Host_Render(object sender, RenderEventArgs e)
		{
			this.compareControl.DrawDifferences(this, e.Renderer);
		}

		private sealed class EmptyTextEditor : StubTextEditorBase
		{
		}
	}
}
