/*
 * Forwards deployment configuration queries about clients, products, a client's products and
 * variables to a configuration actor in the Proto.Actor system held by the injected Intercom, and
 * returns each reply as a typed OneOf result. Every public method sends a
 * GetDeploymentConfiguration message that names the operation as a string and carries its
 * arguments, passing Constants.RequestTimeout to RequestSave. The method then checks the reply's
 * runtime type against its own return type. The Intercom is the only shared state, and the actor
 * is addressed by name on each call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using OneOf;
using Telbezo.Deploy.Actors;
using Telbezo.Deploy.Data;

namespace Telbezo.Deploy.App.Services
{
    /// <summary>
    /// Holds no resources of its own; it only borrows the Intercom passed in.
    /// </summary>
    public class DeployConfigurationManagerInActorSystem : IDeployConfigurationManager, IDisposable
    {
        Intercom _intercom;
        public DeployConfigurationManagerInActorSystem(Intercom intercom)
        {
            _intercom = intercom;
        }

        /// <summary>
        /// Builds a fresh PID on every call from the system's current address and the fixed actor
        /// name, so nothing is cached between requests.
        /// </summary>
        Proto.PID GetPid() => new Proto.PID
        {
            Address = _intercom.System.Address,
            Id = DeployService.ConfigurationActorName
        };

        public async Task<OneOf<Client, ErrorResponse>> GetClient(string name)
        {
            // The reply is requested as object so it can be pattern-matched against the exact
            // OneOf type below; RequestSave returns the reply together with an error flag and a
            // message.
            var (response, isError, msg) = await _intercom.System.Root.RequestSave<object>(
                GetPid(),
                new GetDeploymentConfiguration("GetClient", name),
                Constants.RequestTimeout);
            // A flagged or null reply becomes an error carrying the exception text; if msg is empty
            // the message is just "failed: ".
            if (isError || response == null)
            {
                return new ErrorResponse("failed: " + msg);
            } else if (response is OneOf<Client, ErrorResponse> r)
            {
                return r;
            }
            else
            {
                // Reached when the actor answers with an unexpected type, for example a OneOf of
                // Product here; the error then carries no detail beyond "failed".
                return new ErrorResponse("failed");
            }
        }

        public async Task<OneOf<string[], ErrorResponse>> GetClientNames()
        {
            // The operation string must match what the configuration actor expects; the argument
            // is null because listing names needs no key.
            var (response, isError, msg) = await _intercom.System.Root.RequestSave<object>(
                GetPid(),
                new GetDeploymentConfiguration("GetClientNames", null),
                Constants.RequestTimeout);
            if (isError || response == null)
            {
                return new ErrorResponse("failed: " + msg);
            }
            else if (response is OneOf<string[], ErrorResponse> r)
            {
                // The actor must reply with exactly OneOf<string[], ErrorResponse>; any other
                // wrapping falls through to the plain "failed" error.
                return r;
            }
            else
            {
                return new ErrorResponse("failed");
            }
        }

        public async Task<OneOf<Product, ErrorResponse>> GetProduct(string name)
        {
            var (response, isError, msg) = await _intercom.System.Root.RequestSave<object>(
                GetPid(),
                new GetDeploymentConfiguration("GetProduct", name),
                Constants.RequestTimeout);
            if (isError || response == null)
            {
                return new ErrorResponse("failed: " + msg);
            } else if (response is OneOf<Product, ErrorResponse> r)
            {
                return r;
            }
            else
            {
                return new ErrorResponse("failed");
            }
        }

        public async Task<OneOf<string[], ErrorResponse>> GetProductNames()
        {
            var (response, isError, msg) = await _intercom.System.Root.RequestSave<object>(
                GetPid(),
                new GetDeploymentConfiguration("GetProductNames", null),
                Constants.RequestTimeout);
            if (isError || response == null)
            {
                return new ErrorResponse("failed: " + msg);
            }
            else if (response is OneOf<string[], ErrorResponse> r)
            {
                return r;
            }
            else
            {
                return new ErrorResponse("failed");
            }
        }

        public async Task<OneOf<IDictionary<string, string>, ErrorResponse>> GetProductsOfClient(string clientName)
        {
            // The client name is sent as the single argument; the returned dictionary's contents
            // are defined by the actor.
            var (response, isError, msg) = await _intercom.System.Root.RequestSave<object>(
                GetPid(),
                new GetDeploymentConfiguration("GetProductsOfClient", clientName),
                Constants.RequestTimeout);
            if (isError || response == null)
            {
                return new ErrorResponse("failed: " + msg);
            }
            else if (response is OneOf<IDictionary<string, string>, ErrorResponse> r)
            {
                return r;
            }
            else
            {
                return new ErrorResponse("failed");
            }
        }

        public async Task<OneOf<IDictionary<string, string>, ErrorResponse>> GetVariables(
            string clientName,
            string artifactName)
        {
            // Uses the three-argument message form, sending both the client and artifact names.
            var (response, isError, msg) = await _intercom.System.Root.RequestSave<object>(
                GetPid(),
                new GetDeploymentConfiguration("GetVariables", clientName, artifactName),
                Constants.RequestTimeout);
            if (isError || response == null)
            {
                return new ErrorResponse("failed: " + msg);
            } else if (response is OneOf<IDictionary<string, string>, ErrorResponse> r)
            {
                return r;
            }
            else
            {
                return new ErrorResponse("failed");
            }
        }

        /// <summary>
        /// Explicit and empty: disposing this manager does not dispose the Intercom or its actor
        /// system.
        /// </summary>
        void IDisposable.Dispose()
        {
        }
    }
}
