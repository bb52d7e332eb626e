/*
 * Builds an error report from every registered error handler, shows it in a report form and mails
 * it if the user asks. The constructor only stores the error's context, and ShowReportForm does
 * all the work. The same report text goes both into the form and into the mail.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Devart.CodeCompare.Vs;
using Devart.Common;

namespace Devart
{
  /// <summary>
  /// Reports an unexpected error: the report form shows what the registered error handlers write
  /// about it, and the report is mailed when the user chooses to send it.
  /// </summary>
  internal class UnexpectedError
  {
    private const string SupportAddress = "support@vendor.example";

    private readonly IProductInfo productInfo;
    private readonly Exception exception;
    private readonly object sender;
    /// <summary>
    /// These two flags are only passed on to the report form, which decides how to present them.
    /// </summary>
    private readonly bool terminating;
    private readonly bool fatal;

    public UnexpectedError(IProductInfo productInfo, Exception exception, object sender, bool terminating, bool fatal)
    {
      this.productInfo = productInfo;
      this.exception = exception;
      this.sender = sender;
      this.terminating = terminating;
      this.fatal = fatal;
    }

    public void ShowReportForm()
    {
      StringBuilder report = new StringBuilder();
      // The outer loop runs over content types, so every handler writes one kind of content before
      // any handler writes the next, and the report is grouped by type rather than by handler.
      foreach (ErrorReportInfoType contentType in Enum.GetValues(typeof(ErrorReportInfoType)))
        foreach (ErrorHandlerBase handler in UnhandledExceptionHelper.ErrorHandlers)
          handler.AddErrorReportText(contentType, report, sender, exception, productInfo);

      ErrorContentControl content = new ErrorContentControl();
      content.Initialize(report.ToString(), string.Empty);
      string productName = productInfo.GetString(ProductInfoString.ProductName);
      // Both forms are disposed when the dialog closes, whether or not the report is sent.
      using (ErrorReportContentsForm contents = new ErrorReportContentsForm(content))
      using (ErrorReportForm form = new ErrorReportForm(Application.ProductName, productName, contents, terminating, fatal, productInfo.GetImage(ProductImage.Application)))
      {
        // Only a Yes result sends the report, and it is mailed while the form is still open, so
        // its handle can serve as the mail window's owner.
        if (form.ShowDialog() == DialogResult.Yes)
          SendMail.Send(SupportAddress, StringsRes.ErrorReport_MailToName, StringsRes.ErrorReport_MailFromName, StringsRes.ErrorReport_MailSubject, report.ToString(), null, form.Handle);
      }
    }
  }
}
