/*
 * Declares the parameterless callback type that the compound page passes to DragDropHelper for
 * drops.
 */
namespace CMDB.Controls
{
    public delegate void DropEventHandler();
}
