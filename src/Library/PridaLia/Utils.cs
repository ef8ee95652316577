// PopupPanel imports it and uses nothing from it.
namespace PridaLia.Utils
{
}
