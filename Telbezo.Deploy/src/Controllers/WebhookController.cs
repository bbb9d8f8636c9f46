/*
 * Accepts webhook posts, logs what the JSON body reveals about the push, and then triggers a
 * configuration rebuild and a delayed ping of all clients through the Proto.Actor system. Only an
 * empty body is rejected with 400. After parsing, both messages are sent whether or not a commit
 * hash was found.
 */
using Microsoft.AspNetCore.Mvc;
using System.Text.Json;
using Telbezo.Deploy.Actors;
using Telbezo.Deploy.Data;
using Proto;
using Proto.Timers;

namespace Telbezo.Deploy.Controllers;

[ApiController]
[Route("[controller]")]
public class WebhookController : ControllerBase
{
    private readonly ActorSystem _actorSystem;
    private readonly ILogger<WebhookController>? _logger;

    public WebhookController(
        ActorSystem actorSystem,
        ILogger<WebhookController> logger)
    {
        _actorSystem = actorSystem;
        _logger = logger;
    }

    [HttpPost]
    [Route("")]
    public async Task<IActionResult> Handle()
    {
        _logger?.LogDebug("Handle Webhookcall");
        using var sr = new StreamReader(Request.Body);

        var content = await sr.ReadToEndAsync();

        if(string.IsNullOrEmpty(content))
        {
            return BadRequest();
        }

        // The anonymous template picks only the repository name and the commit hashes out of a
        // push payload, and other fields are ignored.
        var info = JsonSerializerExtensions.DeserializeAnonymousType(
            content, new
            {
                repository = new { name = "" },
                push = new
                {
                    changes = new[]
                    {
                        new { commits = new[] { new { hash = "" } } }
                    }
                },
            });

        // Takes the first hash across all changes. For example, changes
        // [{commits:[]},{commits:[{hash:"a1"}]}] give "a1", and a missing push or changes gives
        // the empty string.
        var commit = info?.push?.changes?
                .SelectMany(x => x.commits)
                .Select(x => x.hash)
                .FirstOrDefault() ?? string.Empty;

        if (string.IsNullOrEmpty(commit))
        {
            // Without a commit, the body is checked for an eventName field, and if that is missing
            // too, the whole body is logged for inspection.
            var webhookInfo = JsonSerializerExtensions.DeserializeAnonymousType(content,
                new
                {
                    eventName = ""
                });
            if (string.IsNullOrEmpty(webhookInfo?.eventName))
            {
                _logger?.LogWarning("unknown webhook content");
                _logger?.LogInformation("content: {content}", content);
            }
        }
        else
        {
            _logger?.LogInformation("repository: {name}, {hash}", info?.repository?.name, commit);
        }

        // Both actors are addressed by well-known names on this node. The rebuild request goes out
        // now, and the ping of all clients follows ten seconds later.
        _actorSystem.Root.Send(new PID { Address = _actorSystem.Address, Id = DeployService.ConfigurationActorName }, new RebuildConfiguration("Webhook"));
        _actorSystem.Root.Scheduler().SendOnce(TimeSpan.FromSeconds(10), new PID { Address = _actorSystem.Address, Id = DeployService.ClientCoordinatorName }, new PingAll(true,""));
        
        // The 202 response returns without waiting for either actor to act.
        return Accepted();
    }
}
