/*
 * Lists the categories of error-report information with fixed numeric values, and declares a
 * handler type that receives a sender and an exception.
 */
using System;

namespace Devart.CodeCompare.Vs
{
  public enum ErrorReportInfoType
  {
    General = 0,
    Exception = 1,
    Configuration = 2,
    Environment = 3,
    Components = 4,
    Specific = 5,
    System = 6,
    Miscellaneous = 7,
  }

  public delegate void ExceptionHandler(object sender, Exception exception);
}
