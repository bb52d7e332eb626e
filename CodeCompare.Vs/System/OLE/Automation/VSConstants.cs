/*
 * Declares managed mirrors of the OLE Automation VARIANT, SAFEARRAYBOUND and SAFEARRAY records,
 * with P/Invoke entry points into oleaut32.dll that create, fill, lock and free them through raw
 * pointers. Each struct has a zeroed Empty instance that its static constructor sets. Callers hold
 * native memory as IntPtr and must pair each create, lock or access call with its matching
 * destroy, unlock or unaccess call.
 */
using System.Runtime.InteropServices;

namespace System.OLE.Automation {
  /// <summary>
  /// The fields follow declaration order: a 2-byte type tag and three 2-byte reserved words, then
  /// two ints for the low and high halves of the value, 16 bytes in all.
  /// </summary>
  internal struct VARIANT {
    public short vt;
    public short reserved0;
    public short reserved1;
    public short reserved2;
    public int variant;
    public int hivariant;

    /// <summary>
    /// Both entry points take the VARIANT address as a pointer of the process's width.
    /// </summary>
    [DllImport("oleaut32.dll")]
    public static extern void VariantInit(IntPtr pVariant);
    [DllImport("oleaut32.dll")]
    public static extern int VariantClear(IntPtr pVariant);

    /// <summary>
    /// Type tag 0 in Empty is the empty variant type, and every other field is zero.
    /// </summary>
    public static VARIANT Empty;

    static VARIANT() {
      Empty.vt = 0;
      Empty.reserved0 = 0;
      Empty.reserved1 = 0;
      Empty.reserved2 = 0;
      Empty.variant = 0;
      Empty.hivariant = 0;
    }
  }

  /// <summary>
  /// Describes one dimension; for example, cElements 5 with lLbound 1 covers indices 1 through 5.
  /// </summary>
  internal struct SAFEARRAYBOUND {
    public int cElements;
    public int lLbound;

    public static SAFEARRAYBOUND Empty;

    static SAFEARRAYBOUND() {
      Empty.cElements = 0;
      Empty.lLbound = 0;
    }
  }

  /// <summary>
  /// The int results are HRESULTs where 0 means success, except SafeArrayGetElemsize, which returns
  /// the element size in bytes; SafeArrayCreate returns the new array pointer.
  /// </summary>
  internal struct SAFEARRAY {
    public short cDims;
    public short fFeatures;
    public int cbElements;
    public int cLocks;
    public IntPtr pvData;
    public IntPtr rgsabound;

    [DllImport("oleaut32.dll")]
    public static extern IntPtr SafeArrayCreate (short VariantType, int cDims, IntPtr psaBound);
    [DllImport("oleaut32.dll")]
    public static extern int SafeArrayDestroy(IntPtr pSafeArray);
    [DllImport("oleaut32.dll")]
    public static extern int SafeArrayAllocData(IntPtr pSafeArray);
    [DllImport("oleaut32.dll")]
    public static extern int SafeArrayDestroyData(IntPtr pSafeArray);
    /// <summary>
    /// Out parameters are one-element IntPtr arrays, and the callee writes the result pointer into
    /// slot 0.
    /// </summary>
    [DllImport("oleaut32.dll")]
    public static extern int SafeArrayCopy (IntPtr pSafeArray, IntPtr[] ppsaOut);
    [DllImport("oleaut32.dll")]
    public static extern int SafeArrayCopyData(IntPtr psaSource, IntPtr psaTarget);
    /// <summary>
    /// Each successful access locks the array, so it must be matched by SafeArrayUnaccessData
    /// before the array is destroyed.
    /// </summary>
    [DllImport("oleaut32.dll")]
    public static extern int SafeArrayAccessData(IntPtr pSafeArray, IntPtr[] ppvData);
    [DllImport("oleaut32.dll")]
    public static extern int SafeArrayUnaccessData(IntPtr pSafeArray);
    [DllImport("oleaut32.dll")]
    public static extern int SafeArrayPtrOfIndex(IntPtr pSafeArray, IntPtr rgIndices, IntPtr[] ppvData);
    [DllImport("oleaut32.dll")]
    public static extern int SafeArrayPutElement(IntPtr pSafeArray, IntPtr rgIndices, IntPtr pv);
    [DllImport("oleaut32.dll")]
    public static extern int SafeArrayAllocDescriptor(int cDims, IntPtr[] ppsaOut);
    [DllImport("oleaut32.dll")]
    public static extern int SafeArrayAllocDescriptorEx(short VariantType, int cDims, IntPtr[] ppsaOut);
    [DllImport("oleaut32.dll")]
    public static extern int SafeArrayDestroyDescriptor(IntPtr pSafeArray);
    [DllImport("oleaut32.dll")]
    public static extern int SafeArrayLock(IntPtr pSafeArray);
    [DllImport("oleaut32.dll")]
    public static extern int SafeArrayUnlock(IntPtr pSafeArray);
    [DllImport("oleaut32.dll")]
    public static extern int SafeArrayGetElemsize(IntPtr pSafeArray);

    public static SAFEARRAY Empty;

    static SAFEARRAY() {
      Empty.cDims = 0;
      Empty.fFeatures = 0;
      Empty.cbElements = 0;
      Empty.cLocks = 0;
      Empty.pvData = IntPtr.Zero;
      Empty.rgsabound = IntPtr.Zero;
    }
  }
}
