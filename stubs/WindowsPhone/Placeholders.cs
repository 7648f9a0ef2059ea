// Stand-in placeholders of the Windows Phone SDK: namespaces that the app's files name in `using`
// lines but use nothing from. One type each, so that the namespace exists.
namespace System.Windows.Ink
{
    public class Stroke
    {
    }
}

namespace System.Windows.Media.Effects
{
    public class Effect
    {
    }
}

namespace Microsoft.Devices
{
    public class PhotoCamera
    {
    }
}
