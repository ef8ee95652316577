// PopupPanel imports PridaLia.Utils; nothing it uses lives there (its Localize extension is in Library.Scripts),
// so the namespace only has to exist.
namespace PridaLia.Utils
{
}
