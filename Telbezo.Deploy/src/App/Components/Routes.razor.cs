using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.FluentUI.AspNetCore.Components;

namespace Telbezo.Deploy.App.Components;

/// <summary>
/// The router over this assembly's pages, with the FluentUI providers the dialogs and tooltips need.
/// </summary>
public class Routes : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Router>(0);
        // Only routable components in the assembly that holds App are found.
        builder.AddComponentParameter(1, "AppAssembly", typeof(App).Assembly);
        builder.AddComponentParameter(2, "Found", (RenderFragment<Microsoft.AspNetCore.Components.RouteData>)(routeData => routeBuilder =>
        {
            routeBuilder.OpenComponent<RouteView>(0);
            routeBuilder.AddComponentParameter(1, "RouteData", routeData);
            routeBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        // The dialog and tooltip providers sit beside the router, so dialogs and tooltips opened
        // from any page have a place to render.
        builder.OpenComponent<FluentDialogProvider>(3);
        builder.CloseComponent();
        builder.OpenComponent<FluentTooltipProvider>(4);
        builder.CloseComponent();
    }
}
