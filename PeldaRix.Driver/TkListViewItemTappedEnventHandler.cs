/*
 * Declares a void delegate type taking the tapped list item as object.
 */
namespace PeldaRix.Driver
{
    public delegate void TkListViewItemTappedEnventHandler(object item);
}
