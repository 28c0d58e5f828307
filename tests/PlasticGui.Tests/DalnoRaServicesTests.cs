/*
 * Exercises user invites through the DalnoRa access API against a LocalHttpServer whose handler
 * answers by request path. dalnoraservices.conf in a temporary config folder holds the server's
 * base address. The provider is static state: Initialize sets it with a token provider, and
 * ResetProviderForTesting in a finally block clears it, so a failed assertion does not leave it
 * set for later tests. TokenProvider gets its token through the auth API's exchange, while
 * FixedTokenProvider hands a ready token to the invite without any exchange request.
 */
using System;
using System.Collections.Generic;
using System.IO;

using PlasticGui.DalnoRa;
using PlasticGui.DalnoRa.Access;
using Xunit;

namespace PlasticGui.Tests
{
    public class DalnoRaServicesTests
    {
        [Fact]
        public void UsersAreInvitedWithTheServiceTokenExchangedForTheUserToken()
        {
            // The gateway answers service-1 only when the posted body contains genesis-1, so the
            // bearer check below shows which token was exchanged. Every other path gets an invite
            // reply with one invited user and one address that has no id.
            using (LocalHttpServer services = new LocalHttpServer((method, path, body) =>
                path == "/api/auth/v1/genesis-token-exchange/gateway" ?
                    new KeyValuePair<int, string>(200, "{\"token\":\"service-" + (body.Contains("genesis-1") ? "1" : "x") + "\"}") :
                    new KeyValuePair<int, string>(200,
                        "{\"invitedUsers\":[{\"email\":\"bob@acme.example\",\"genesisId\":\"g-7\"}]," +
                        "\"emailsWithoutUnityId\":[\"eve@acme.example\"]}")))
            {
                GuiHelpTests.WithConfigFolder(folder =>
                {
                    File.WriteAllText(Path.Combine(folder, "dalnoraservices.conf"), services.BaseAddress);
                    DalnoRaServicesProvider.Initialize(new TokenProvider("genesis-1"));
                    try
                    {
                        InviteUsersResponse response = null;
                        // The response is read right after the call, so the assertions rely on the
                        // callback having run before InviteUsers returns.
                        DalnoRaServicesProvider.GetAccessApi().InviteUsers(
                            "p-1", new[] { "bob@acme.example", "eve@acme.example" }, "user", r => response = r);

                        Assert.Null(response.ErrorMessage);
                        Assert.Equal("g-7", Assert.Single(response.InvitedUsers).GenesisId);
                        Assert.Equal(new[] { "eve@acme.example" }, response.EmailsWithoutUnityId);
                        // Requests[0] is the token exchange; Requests[1] is the invite, with the
                        // project id in its path and the addresses in its body.
                        Assert.StartsWith("POST /api/access/legacy/v1/projects/p-1/user-invites", services.Requests[1]);
                        Assert.Contains("bob@acme.example", services.Requests[1]);
                        // Authorizations is indexed like Requests, so this is the header sent with
                        // the invite.
                        Assert.Equal("Bearer service-1", services.Authorizations[1]);
                    }
                    finally
                    {
                        DalnoRaServicesProvider.ResetProviderForTesting();
                    }
                });
            }
        }

        [Fact]
        public void InviteFailsWithoutServiceTokenOrWhenTheServiceAnswersNothing()
        {
            // The gateway refuses with 403 and every other path fails with 500, each with an empty
            // JSON object as its body.
            using (LocalHttpServer services = new LocalHttpServer((method, path, body) =>
                path.EndsWith("/gateway") ?
                    new KeyValuePair<int, string>(403, "{}") :
                    new KeyValuePair<int, string>(500, "{}")))
            {
                GuiHelpTests.WithConfigFolder(folder =>
                {
                    File.WriteAllText(Path.Combine(folder, "dalnoraservices.conf"), services.BaseAddress);
                    try
                    {
                        DalnoRaServicesProvider.Initialize(new TokenProvider("genesis-1"));
                        InviteUsersResponse response = null;
                        DalnoRaServicesProvider.GetAccessApi().InviteUsers("p-1", new[] { "a@b.example" }, "user", r => response = r);
                        // With the exchange refused, no service token reaches the invite, and the
                        // response carries the no-service-token message.
                        Assert.Equal(PlasticLocalization.GetString(
                            PlasticLocalization.Name.InviteServiceErrorNoServiceToken), response.ErrorMessage);

                        // Initializing again with a fixed token skips the exchange, so the invite
                        // itself meets the 500 answer and reports that the request failed.
                        DalnoRaServicesProvider.Initialize(new FixedTokenProvider("service-2"));
                        DalnoRaServicesProvider.GetAccessApi().InviteUsers("p-1", new[] { "a@b.example" }, "user", r => response = r);
                        Assert.Equal(PlasticLocalization.GetString(
                            PlasticLocalization.Name.InviteServiceErrorRequestFailed), response.ErrorMessage);
                    }
                    finally
                    {
                        DalnoRaServicesProvider.ResetProviderForTesting();
                    }
                });
            }
        }

        class TokenProvider : IDalnoRaTokenProvider
        {
            internal TokenProvider(string genesisToken)
            {
                mGenesisToken = genesisToken;
            }

            public void ExecuteForServiceToken(Action<string> action)
            {
                // The exchange goes through the provider's own auth API, so it reaches the same
                // configured server as the invite.
                action(DalnoRaServicesProvider.GetAuthApi().ExchangeServiceAccessToken(mGenesisToken));
            }

            readonly string mGenesisToken;
        }

        class FixedTokenProvider : IDalnoRaTokenProvider
        {
            internal FixedTokenProvider(string token)
            {
                mToken = token;
            }

            public void ExecuteForServiceToken(Action<string> action)
            {
                action(mToken);
            }

            readonly string mToken;
        }
    }
}
