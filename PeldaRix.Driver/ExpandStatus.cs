/*
 * Lists the four open and close states of a view; Expanding is 0, the default value.
 */
using System.ComponentModel;

namespace PeldaRix.Driver
{

    public enum ExpandStatus
    {
        [Description("La vue est en train de s'ouvrir")]
        Expanding = 0,
        [Description("La vue est ouverte")]
        Expanded,
        [Description("La vue est en train de se fermer")]
        Collapsing,
        [Description("La vue est fermée")]
        Collapsed
    }


}
