/*
 * Shows the state of the token used by the configuration service's client, and lets the user
 * replace that token or renew it. The token is looked up once on initialization, and a waiting
 * paragraph shows until a value arrives. A root token gets a warning panel whose button creates a
 * new token and shows the response in an info dialog. Any other token shows its local expiry time
 * and a renew button. Both handlers re-read the lookup afterwards, so the panel reflects the
 * service's latest answer.
 */
namespace Telbezo.Deploy.App.Components.Configurations
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.FluentUI.AspNetCore.Components;
    using Telbezo.Deploy.App.Services;

    public class TokenComponent : ComponentBase
    {
        [Inject]
        private IDialogService DialogService { get; set; } = default!;

        [Inject]
        private ConfigurationOfVaultService ConfigService { get; set; } = default!;

        /// <summary>
        /// Null before the first lookup finishes, and also when the service reports a failed or
        /// unparsable lookup; in either case the waiting text stays on screen.
        /// </summary>
        private TokenInfo? TokenInfo { get; set; }

        private bool _isInitialized;

        protected override async Task OnInitializedAsync()
        {
            // The flag is set before the await, so a second call that arrives while the lookup is
            // still pending does not start another request.
            if (!_isInitialized)
            {
                _isInitialized = true;
                // While this await is pending, the component renders once with TokenInfo still
                // null.
                this.TokenInfo = await this.ConfigService.GetTokenInfo();
            }
        }

        private async Task CreateToken()
        {
            // The string is the whole response body of the create request, or empty if the request
            // fails; the lookup is refreshed before the dialog opens, so the panel behind the
            // dialog is already current.
            var token = await this.ConfigService.CreateToken();
            this.TokenInfo = await this.ConfigService.GetTokenInfo();
            await this.DialogService.ShowInfoAsync(token, "Neuer Token");
        }

        private async Task RenewToken()
        {
            await this.ConfigService.RenewToken();
            this.TokenInfo = await this.ConfigService.GetTokenInfo();
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Sequence numbers are fixed per branch and never shared across branches, so the
            // renderer diffs the root panel, the non-root panel and the waiting text as separate
            // frames.
            if (this.TokenInfo != null)
            {
                if (this.TokenInfo.IsRoot)
                {
                    __builder.OpenElement(0, "div");
                    __builder.AddAttribute(1, "class", "flex flex-row items-center border border-error p-2 rounded");
                    __builder.AddMarkupContent(2, "<svg xmlns=\"http://www.w3.org/2000/svg\" class=\"h-6 w-6 text-error\" fill=\"none\" viewBox=\"0 0 24 24\" stroke=\"currentColor\"><path stroke-linecap=\"round\" stroke-linejoin=\"round\" stroke-width=\"2\" d=\"M12 9v2m0 4h.01m-6.938 4h13.856c1.54 0 2.502-1.667 1.732-3L13.732 4c-.77-1.333-2.694-1.333-3.464 0L3.34 16c-.77 1.333.192 3 1.732 3z\"></path></svg>\n\n            ");
                    __builder.AddMarkupContent(3, "<p class=\"text-lg m-2\">Der Token ist ein root-Token!</p>\n\n            ");
                    __builder.OpenElement(4, "button");
                    __builder.AddAttribute(5, "class", "btn btn-sm m-2");
                    __builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CreateToken));
                    __builder.AddContent(7, "Neuen Token erzeugen");
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                else
                {
                    __builder.OpenElement(8, "div");
                    __builder.AddAttribute(9, "class", "flex flex-row items-center p-2");
                    __builder.AddMarkupContent(10, "<svg xmlns=\"http://www.w3.org/2000/svg\" class=\"h-6 w-6 text-success\" fill=\"none\" viewBox=\"0 0 24 24\" stroke=\"currentColor\"><path stroke-linecap=\"round\" stroke-linejoin=\"round\" stroke-width=\"2\" d=\"M5 13l4 4L19 7\"></path></svg>\n\n            ");
                    __builder.OpenElement(11, "p");
                    __builder.AddAttribute(12, "class", "m-2");
                    __builder.AddMarkupContent(13, "Der Token ist kein root-Token. Gültig bis ");
                    // Converted to the machine's local zone and formatted day first with a 24-hour
                    // clock; an expiry of 14:30 UTC viewed in a UTC+2 zone appears as 16:30.
                    __builder.AddContent(14, TokenInfo.ExpireTime.ToLocalTime().DateTime.ToString("dd.MM.yyyy HH:mm"));
                    __builder.CloseElement();
                    __builder.AddMarkupContent(15, "\n            ");
                    __builder.OpenElement(16, "button");
                    __builder.AddAttribute(17, "class", "btn btn-sm m-2");
                    __builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, RenewToken));
                    __builder.AddContent(19, "Erneuern");
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
            }
            else
            {
                __builder.AddMarkupContent(20, "<p>Token wird überprüft....</p>");
            }
        }
    }
}
