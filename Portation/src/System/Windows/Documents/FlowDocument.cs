/*
 * An empty class that declares the type name System.Windows.Documents.FlowDocument with no
 * members.
 */
namespace System.Windows.Documents
{
    public class FlowDocument
    {
    }
}
