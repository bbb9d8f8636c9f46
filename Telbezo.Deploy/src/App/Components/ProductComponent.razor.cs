/*
 * Renders a product as a heading with its name, followed by a list built from its metadata values;
 * each newline-separated line of every value becomes its own list item, and the metadata keys are
 * not shown.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telbezo.Deploy.Data;

namespace Telbezo.Deploy.App.Components;

public class ProductComponent: ComponentBase
{
    /// <summary>
    /// Defaults to Product.Empty so rendering has an object to read when no product is supplied.
    /// </summary>
    [Parameter] public Product Product { get; set; } = Product.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "h3");
        builder.AddAttribute(1, "class", "text-lg");
        builder.AddContent(2, Product.Name);
        builder.CloseElement();

        builder.OpenElement(3, "ul");
        foreach (var entry in Product.AsMetadata())
        {
            foreach (var line in entry.Value.Split("\n"))
            {
                builder.OpenElement(4, "li");
                builder.AddAttribute(5, "class", "font-light");
                builder.AddContent(6, line);
                builder.CloseElement();
            }
        }
        builder.CloseElement();
    }
}
