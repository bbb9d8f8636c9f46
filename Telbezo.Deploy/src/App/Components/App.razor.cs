using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Telbezo.Deploy.App.Components;

/// <summary>
/// Root component: the html page with FluentUI's styles and scripts; head and routes render
/// interactively on the server.
/// </summary>
public class App : ComponentBase
{
    /// <summary>
    /// Path prefix under which ASP.NET Core serves the static files of the FluentUI package.
    /// </summary>
    private const string FluentContent = "_content/Microsoft.FluentUI.AspNetCore.Components/";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The doctype is not an element, so it goes in as raw markup ahead of the html element.
        builder.AddMarkupContent(0, "<!DOCTYPE html>\n");
        builder.OpenElement(1, "html");
        builder.AddAttribute(2, "lang", "de");

        builder.OpenElement(3, "head");
        // These link names must match files the FluentUI package really ships under _content, or
        // the styles silently fail to load.
        builder.AddMarkupContent(4, "<meta charset=\"utf-8\" />"
            + "<meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\" />"
            + "<base href=\"/\" />"
            + $"<link href=\"{FluentContent}css/reboot.css\" rel=\"stylesheet\" />"
            + $"<link href=\"{FluentContent}Microsoft.FluentUI.AspNetCore.Components.lcdo7z9xd2.bundle.scp.css\" rel=\"stylesheet\" />"
            + "<link href=\"app.css\" rel=\"stylesheet\" />"
            + "<title>Telbezo Deploy</title>");
        // HeadOutlet gets the same interactive mode as Routes, so head content set by interactive
        // pages still reaches the head.
        builder.OpenComponent<HeadOutlet>(5);
        builder.AddComponentRenderMode(RenderMode.InteractiveServer);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(6, "body");
        builder.OpenComponent<Routes>(7);
        builder.AddComponentRenderMode(RenderMode.InteractiveServer);
        builder.CloseComponent();
        // The Blazor script starts the interactive server circuit. It stays at the end of body,
        // after the components it attaches to.
        builder.AddMarkupContent(8, $"<script src=\"{FluentContent}Microsoft.FluentUI.AspNetCore.Components.lib.module.js\" type=\"module\" async></script>"
            + "<script src=\"_framework/blazor.web.js\"></script>");
        builder.CloseElement();

        builder.CloseElement();
    }
}
