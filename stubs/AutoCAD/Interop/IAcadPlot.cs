// Stand-in for AutoCAD's COM interop (namespace AutoCAD): moved here from the plug-in's CADRuntime folder; [TypeIdentifier] removed, as it is not an embedded type here.
namespace AutoCAD
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("2761AA3F-0DA6-4203-836E-FD0A0FC168C6")]
    public interface IAcadPlot
    {
        [DispId(0x60020001)]
        bool QuietErrorMode { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020001)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020001)] set; }
        [DispId(0x60020003)]
        int NumberOfCopies { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020003)] get; [param: In] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020003)] set; }
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020008)]
        bool PlotToFile([In, MarshalAs(UnmanagedType.BStr)] string plotFile, [In, MarshalAs(UnmanagedType.Struct), Optional] object plotConfig);
    }
}
