using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using Telbezo.Deploy.Actors;
using Telbezo.Deploy.App.Components.Configurations;
using Telbezo.Deploy.Data;

namespace Telbezo.Deploy.App.Components;

/// <summary>
/// Start page: the token state, the connected clients (each opens ClientInfoComponent as a dialog)
/// and the configured clients and products.
/// </summary>
[Route("/")]
public class Index : ComponentBase, IDisposable
{
    [Inject]
    private IDeployConfigurationManager DeployConfigurationManager { get; set; } = default!;

    [Inject]
    private Intercom Intercom { get; set; } = default!;

    [Inject]
    private IDialogService DialogService { get; set; } = default!;

    private Client[] Clients { get; set; } = [];

    private Product[] Products { get; set; } = [];

    protected override async Task OnInitializedAsync()
    {
        // Subscribed before the loads below, so client changes that arrive during loading still
        // trigger a render.
        Intercom.ClientsChanged += OnClientsChanged;

        var clients = new List<Client>();
        // A failed name lookup yields no names. Clients are fetched one at a time, and a failed
        // single lookup is skipped without an entry.
        foreach (var name in (await DeployConfigurationManager.GetClientNames()).Match(x => x, _ => []))
        {
            (await DeployConfigurationManager.GetClient(name)).Switch(clients.Add, _ => { });
        }

        var products = new List<Product>();
        foreach (var name in (await DeployConfigurationManager.GetProductNames()).Match(x => x, _ => []))
        {
            (await DeployConfigurationManager.GetProduct(name)).Switch(products.Add, _ => { });
        }

        // Both arrays are assigned only after both loops, so an earlier render shows empty lists.
        Clients = clients.ToArray();
        Products = products.ToArray();
    }

    /// <summary>
    /// The event arrives on an actor thread. InvokeAsync moves the re-render onto the renderer's
    /// context.
    /// </summary>
    private void OnClientsChanged(object? sender, EventArgs e) => InvokeAsync(StateHasChanged);

    private async Task ShowClientInfo(ClientInfo clientInfo)
    {
        await DialogService.ShowDialogAsync<ClientInfoComponent>(clientInfo, new DialogParameters
        {
            Title = clientInfo.Name,
            Width = "600px",
            PrimaryAction = "Schließen",
            SecondaryAction = null
        });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TokenComponent>(0);
        builder.CloseComponent();

        builder.AddMarkupContent(1, "<h2 class=\"text-xl\">Verbundene Clients</h2>");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex flex-row flex-wrap");
        // Every read returns a new snapshot sorted by name, so updates during this loop do not
        // disturb it.
        foreach (var clientInfo in Intercom.Clients)
        {
            builder.OpenComponent<FluentButton>(4);
            // Keys must be unique among siblings. Client names are, since the Intercom keys its
            // map by name.
            builder.SetKey(clientInfo.Name);
            builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowClientInfo(clientInfo)));
            builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(b => b.AddContent(0, clientInfo.Name)));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.AddMarkupContent(7, "<h2 class=\"text-xl\">Clients</h2>");
        foreach (var client in Clients)
        {
            builder.OpenComponent<ClientComponent>(8);
            // Two configured clients with the same name would give duplicate sibling keys, which
            // the renderer rejects.
            builder.SetKey(client.Name);
            builder.AddComponentParameter(9, "Client", client);
            builder.CloseComponent();
        }

        builder.AddMarkupContent(10, "<h2 class=\"text-xl\">Produkte</h2>");
        foreach (var product in Products)
        {
            builder.OpenComponent<ProductComponent>(11);
            builder.SetKey(product.Name);
            builder.AddComponentParameter(12, "Product", product);
            builder.CloseComponent();
        }
    }

    public void Dispose()
    {
        // Without this, the longer-lived Intercom keeps a reference to the page and keeps asking
        // it to re-render.
        Intercom.ClientsChanged -= OnClientsChanged;
    }
}
