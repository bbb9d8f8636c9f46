/*
 * Renders one client as a heading and a list that combines the client's own product names, its
 * metadata values and a product map fetched from the deploy configuration manager. Each time
 * parameters are set, the map is fetched again by client name and replaces the previous one, and
 * the render tree reads whichever map is current.
 */
namespace Telbezo.Deploy.App.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using OneOf;
using Telbezo.Deploy.Data;

public class ClientComponent : ComponentBase
{
    [Inject]
    private IDeployConfigurationManager DeployConfigurationManager { get; set; } = default!;

    [Parameter]
    public Client Client { get; set; } = Client.Empty;

    private IDictionary<string, string> Products { get; set; } = new Dictionary<string, string>();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "h3");
        builder.AddAttribute(1, "class", "text-lg");
        builder.AddContent(2, Client.Name);
        builder.CloseElement();
        builder.AddMarkupContent(3, "\n\n");
        builder.OpenElement(4, "ul");

        // A null product list adds no items, but the surrounding list element is still opened and
        // closed.
        if (Client.Products != null)
        {
            foreach (string product in Client.Products)
            {
                builder.OpenElement(5, "li");
                builder.AddAttribute(6, "class", "text-blue-700");
                builder.AddContent(7, product);
                builder.CloseElement();
            }
        }

        // Only the metadata values are shown, and their keys are not rendered.
        foreach (KeyValuePair<string, string> metadata in Client.AsMetadata())
        {
            builder.OpenElement(8, "li");
            builder.AddAttribute(9, "class", "font-light");
            builder.AddContent(10, metadata.Value);
            builder.CloseElement();
        }

        // Each fetched entry renders as key, separator and value, so the key "web" with the value
        // "1.4" becomes "web : 1.4".
        foreach (KeyValuePair<string, string> product in Products)
        {
            builder.OpenElement(11, "li");
            builder.AddAttribute(12, "class", "font-light");
            builder.AddContent(13, product.Key);
            builder.AddContent(14, " : ");
            builder.AddContent(15, product.Value);
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    protected override async Task OnParametersSetAsync()
    {
        // With an empty name no fetch runs and no configured products are listed.
        if (!string.IsNullOrEmpty(Client.Name) && DeployConfigurationManager is not null)
        {
            var productsOfClient = await DeployConfigurationManager.GetProductsOfClient(Client.Name);

            // The first case's map is used as is, and any other case is discarded in favour of an
            // empty map.
            Products = productsOfClient.Match(p => p, _ => new Dictionary<string, string>());
        }
        else
        {
            Products = new Dictionary<string, string>();
        }

        await base.OnParametersSetAsync();
    }
}
