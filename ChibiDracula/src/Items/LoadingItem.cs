/*
 * The loading screen's render item: shown while the stage loads.
 */
using Quasar;

namespace ChibiDracula.Items
{
    class LoadingItem : RenderItem
    {
    }
}
