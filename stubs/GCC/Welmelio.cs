// Stand-in for the WELMELIO build's MessageUI of the GCC client: no server, so the mod API never opens.
using System;

namespace WELMELIO
{
    public static class MessageUI
    {
        public static event Action<bool> modAPIActive;
    }
}
