// Namespaces of the studio's library that the sources import (using directives) but whose types
// they use live elsewhere (in the global namespace). Declaring them keeps those using directives
// valid.

namespace Cat.Audio
{
}

namespace Cat.Gui
{
}

namespace Cat.Tutorial
{
}

namespace Cat.UI
{
}

namespace UI
{
}

namespace UI.Utils
{
}

namespace UI.LocalizationTools
{
}
