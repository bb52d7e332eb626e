/*
 * Base user control for document views whose dependencies come from an IoC service provider. It
 * answers IDocumentViewControl with fixed values and resolves its document from the provider on
 * every access. ICommandTarget calls are passed on to that document when it is also a command
 * target. Subclasses supply the type name and their own Modified flag.
 */
using Devart.Common.IoC;
using Devart.Shell;
using Devart.Shell.Compare;
using System;
using System.Drawing;
using System.Xml;

internal abstract class IocDocumentView : FixedUserControl, ICommandTarget, IDocumentViewControl, IDisposable
{
    private IocServiceProvider serviceProvider;

    internal abstract string GetDocumentTypeName();

    internal abstract bool Modified { get; }

    public IocDocumentView(IocServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;
        this.InitializeComponent();
    }

    protected IocServiceProvider GetServiceProvider()
    {
        return this.serviceProvider;
    }

    private void InitializeComponent()
    {
        base.SuspendLayout();
        base.Name = StringLookup.Get(-326492069);
        base.Size = new Size(700, 514);
        base.ResumeLayout(false);
    }

    event EventHandler IDocumentViewControl.Changed
    {
        // Handlers are neither stored nor raised, so subscribers never hear about changes.
        add
        {
        }
        remove
        {
        }
    }

    IDocument IDocumentViewControl.Document
    {
        get
        {
            // The document is resolved through the provider each time and the setter discards its
            // value, so the container's IDocument registration decides the document.
            return this.serviceProvider.Resolve<IDocument>();
        }
        set
        {
        }
    }

    bool IDocumentViewControl.HasDataToSerialize
    {
        get
        {
            return false;
        }
    }

    bool IDocumentViewControl.Modified
    {
        get
        {
            // Through the interface this always reads false and ignores writes; it is separate
            // from the abstract internal Modified that subclasses implement.
            return false;
        }
        set
        {
        }
    }

    void IDocumentViewControl.LoadFromXml(XmlReader reader)
    {
    }

    void IDocumentViewControl.SaveToXml(XmlWriter writer)
    {
    }

    string ICommandTarget.ShortcutContext
    {
        get
        {
            // With no command-target document the context is empty. In the same case the other
            // command members return NotSupported or do nothing.
            ICommandTarget target = ((IDocumentViewControl)this).Document as ICommandTarget;
            if (target == null)
            {
                return string.Empty;
            }
            return target.ShortcutContext;
        }
    }

    CommandStatus ICommandTarget.InvokeCommand(ICommand command, object parameter)
    {
        ICommandTarget target = ((IDocumentViewControl)this).Document as ICommandTarget;
        if (target == null)
        {
            return CommandStatus.NotSupported;
        }
        return target.InvokeCommand(command, parameter);
    }

    void ICommandTarget.RegisterCommandHandlers(string commandName, string context, CommandHandler invokeHandler, CommandHandler updateHandler)
    {
        ICommandTarget target = ((IDocumentViewControl)this).Document as ICommandTarget;
        if (target == null)
        {
            return;
        }
        target.RegisterCommandHandlers(commandName, context, invokeHandler, updateHandler);
    }

    CommandStatus ICommandTarget.UpdateCommand(ICommand command, object parameter)
    {
        ICommandTarget target = ((IDocumentViewControl)this).Document as ICommandTarget;
        if (target == null)
        {
            return CommandStatus.NotSupported;
        }
        return target.UpdateCommand(command, parameter);
    }
}
