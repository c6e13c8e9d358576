/*
 * Exposes the component manager's URI resolution as a border component with heartbeat and shutdown
 * times of 1000.
 */
using System;
using Zalnebex.LanvoTo.ComponentBase;
using Zalnebex.LanvoTo.Component;

namespace LanvoTo.Bocif
{
    class ComponentUriResolver : Zalnebex.LanvoTo.ComponentBase.ComponentBase, IComponentUriResolver, IComponentControl
    {

        public ComponentUriResolver()
            : base("LanvoTo.zalnebex.se/ComponentUriResolver", ComponentBase.Type.Border, 1000, 1000)
        {
        }

        public string GetUri(string componentPath)
        {
            // Resolution is delegated to m_cm, which only exists after setup has run.
            return m_cm.resolveComponentUri(componentPath);
        }
    }
}
