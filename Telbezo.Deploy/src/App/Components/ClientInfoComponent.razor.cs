/*
 * Renders the body of a dialog for one client. It shows the client's name with redeploy,
 * start-worker and stop-worker buttons, then one row per running product with its name, version
 * and per-product buttons. Each button is built by RenderAction with an icon and a right-side
 * tooltip. Its handler logs, returns early unless a client name and the injected Intercom are
 * present, sends a command message to the client coordinator actor in Intercom's actor system, and
 * then closes the cascaded dialog.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.FluentUI.AspNetCore.Components;
using Proto;
using Telbezo.Deploy.Messages;
using Size20 = Microsoft.FluentUI.AspNetCore.Components.Icons.Regular.Size20;

namespace Telbezo.Deploy.App.Components;

public class ClientInfoComponent: ComponentBase, IDialogContentComponent<Telbezo.Deploy.Actors.ClientInfo>
{
    /// <summary>
    /// Both injected services are nullable; handlers check Intercom and return without sending when
    /// it is missing, and log through Logger only when present.
    /// </summary>
    [Inject]
    private Intercom? Intercom { get; set; }
    [Inject]
    private ILogger<Index>? Logger { get; set; }
    [Parameter]
    public Telbezo.Deploy.Actors.ClientInfo Content { get; set; } = default!;
    /// <summary>
    /// Cascaded dialog hosting this content; handlers close it after sending, and skip closing when
    /// it is null.
    /// </summary>
    [CascadingParameter]
    public FluentDialog Dialog { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grid grid-cols-6");

        builder.OpenElement(2, "h1");
        builder.AddAttribute(3, "class", "text-lg col-span-4");
        builder.AddContent(4, Content.Name);
        builder.CloseElement();

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "flex flex-row place-self-end col-span-2");
        // Client-level buttons use fixed ids, which also anchor their tooltips, so each id must be
        // unique on the page.
        RenderAction<Size20.ArrowSyncCheckmark>(builder, 7, "redeploy", () => Redeploy(Content.Name), "Redeploy");
        RenderAction<Size20.PlayCircle>(builder, 8, "startworker", () => StartWorker(Content.Name), "StartWorker");
        RenderAction<Size20.Stop>(builder, 9, "stopworker", () => StopWorker(Content.Name), "Stoppe Worker");
        builder.CloseElement();

        // Only products in the Running state get a row; sequence numbers 10 to 19 repeat for every
        // product, which Blazor allows for content emitted in a loop.
        foreach (var product in Content.Products.Where(x => x.State == ServiceState.Running))
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-span-4");
            builder.AddContent(12, product.Name);
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddContent(14, product.Version);
            builder.CloseElement();

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "flex flex-row place-self-end");
            // The remove button is left out for products whose name starts with the worker prefix,
            // while restart and stop appear for every running product.
            if (!product.Name.StartsWith("Telbezo.Deploy.Worker"))
                RenderAction<Size20.ArrowSyncDismiss>(builder, 17, product.Name + "remove", () => Remove(product), "Neu installieren");
            // Ids join the product name and action, so a product named Api yields Apiremove,
            // Apirestart and Apistop; each lambda captures its own product because foreach
            // variables are per iteration.
            RenderAction<Size20.Replay>(builder, 18, product.Name + "restart", () => RestartService(product), "Neu starten");
            RenderAction<Size20.Stop>(builder, 19, product.Name + "stop", () => StopService(product), "Beenden");
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Emits a FluentButton showing a new TIcon, followed by a FluentTooltip linked to it by id;
    /// the caller's sequence opens a region, so the fixed inner sequence numbers 0 to 7 cannot
    /// clash with the caller's.
    /// </summary>
    private void RenderAction<TIcon>(RenderTreeBuilder builder, int sequence, string id, Func<Task> onClick, string tooltip)
        where TIcon : Icon, new()
    {
        builder.OpenRegion(sequence);

        builder.OpenComponent<FluentButton>(0);
        builder.AddComponentParameter(1, "Id", id);
        // Passing this as receiver makes the component re-render after the handler's task
        // completes.
        builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(iconBuilder =>
        {
            iconBuilder.OpenComponent<FluentIcon<TIcon>>(0);
            iconBuilder.AddComponentParameter(1, "Value", new TIcon());
            iconBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<FluentTooltip>(4);
        builder.AddComponentParameter(5, "Anchor", id);
        builder.AddComponentParameter(6, "Position", TooltipPosition.Right);
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, tooltip)));
        builder.CloseComponent();

        builder.CloseRegion();
    }
    
    /// <summary>
    /// Asks the client coordinator to remove the given product from the current client; Send does
    /// not wait for a reply, so the dialog closes right after dispatch.
    /// </summary>
    private async Task Remove(ProductInfo productInfo)
    {
        Logger?.LogDebug("Remove {clientName}", Content.Name);
        if (string.IsNullOrEmpty(Content?.Name) || Intercom is null)
            return;
        
        var system = Intercom.System;
        // The coordinator is addressed by its registered name on the local system's address.
        var pid = new PID { Address = system.Address, Id = DeployService.ClientCoordinatorName };
        system.Root.Send(pid, new Telbezo.Deploy.Actors.RemoveProduct(Content.Name, productInfo));
        
        if (Dialog is not null)
            await Dialog.CloseAsync();
    }
    
    /// <summary>
    /// Redeploy and the worker commands take the client name passed in from Content.Name, while the
    /// product commands read Content.Name themselves.
    /// </summary>
    private async Task Redeploy(string clientname)
    {
        Logger?.LogDebug("Redeploy {clientName}", clientname);
        if (string.IsNullOrEmpty(clientname) || Intercom is null)
            return;
        
        var system = Intercom.System;
        var pid = new PID { Address = system.Address, Id = DeployService.ClientCoordinatorName };
        system.Root.Send(pid, new Actors.Redeploy(clientname));

        if (Dialog is not null)
            await Dialog.CloseAsync();
    }
    
    private async Task StartWorker(string clientname)
    {
        Logger?.LogDebug("StartWorker {clientName}", clientname);
        if (string.IsNullOrEmpty(clientname) || Intercom is null)
            return;
        
        var system = Intercom.System;
        var pid = new PID { Address = system.Address, Id = DeployService.ClientCoordinatorName };
        system.Root.Send(pid, new StartWorkerCommand{ ClientName = clientname});
        
        if (Dialog is not null)
            await Dialog.CloseAsync();
    }
    
    private async Task StopWorker(string clientname)
    {
        Logger?.LogDebug("StopWorker {clientName}", clientname);
        if (string.IsNullOrEmpty(clientname) || Intercom is null)
            return;
        
        var system = Intercom.System;
        var pid = new PID { Address = system.Address, Id = DeployService.ClientCoordinatorName };
        system.Root.Send(pid, new StopWorkerCommand{ ClientName = clientname});
        
        if (Dialog is not null)
            await Dialog.CloseAsync();
    }
    
    /// <summary>
    /// The service is identified by the product's Path rather than its name.
    /// </summary>
    private async Task RestartService(ProductInfo productInfo)
    {
        Logger?.LogDebug("RestartService {clientName}", Content.Name);
        if (string.IsNullOrEmpty(Content?.Name) || Intercom is null)
            return;
        
        var system = Intercom.System;
        var pid = new PID { Address = system.Address, Id = DeployService.ClientCoordinatorName };
        system.Root.Send(pid, new RestartServiceCommand{ ClientName = Content.Name, Path = productInfo.Path});
        
        if (Dialog is not null)
            await Dialog.CloseAsync();

    }
    
    private async Task StopService(ProductInfo productInfo)
    {
        Logger?.LogDebug("StopService {clientName}", Content.Name);
        if (string.IsNullOrEmpty(Content?.Name) || Intercom is null)
            return;
        
        var system = Intercom.System;
        var pid = new PID { Address = system.Address, Id = DeployService.ClientCoordinatorName };
        system.Root.Send(pid, new StopServiceCommand{ ClientName = Content.Name, Path = productInfo.Path});
        
        if (Dialog is not null)
            await Dialog.CloseAsync();
    }
}
