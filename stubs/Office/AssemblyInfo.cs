// Stand-in of the Office host (Office core, Word, Excel, PowerPoint, VSTO runtime): not the real product.
// Written from the add-ins' calls. Marked as a type library import so that the embedded interop copies of
// _Document and CustomTaskPane in OfficeConnectUI are taken as equivalent to the interfaces declared here.
using System.Runtime.InteropServices;

[assembly: ImportedFromTypeLib("OfficeStandIn")]
[assembly: Guid("5f0c2d7e-3b8a-4c61-9e2f-7a1d4b6c8e90")]
