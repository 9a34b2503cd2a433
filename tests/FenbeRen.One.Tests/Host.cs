/*
 * Gives every test class a freshly built service scope plus helpers that unwrap F# results into
 * assertions. Tests call Services once per class instance, use Ok to get the success value or
 * fail, and use Err to check a domain error's code. A claim-entity shortcut is layered on Ok.
 */
using System;
using System.Threading.Tasks;
using FenbeRen.One.Claims;
using FenbeRen.One.Shared;
using FenbeRen.Zero.Core;
using InMemoryRepos;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.FSharp.Core;
using Xunit;

namespace FenbeRen.One.Tests
{
    /// <summary>
    /// Builds the services as a host joins the library (logging, localization, AddOneCore and the
    /// in-memory repositories) and reads results.
    /// </summary>
    internal static class Host
    {
        /// <summary>
        /// configure runs after the fixed pepper and token key are set, so a test can override
        /// them. The short-key test in UserTests does this.
        /// </summary>
        public static IServiceProvider Services(Action<OneSettings>? configure = null)
        {
            var services = new ServiceCollection();
            services.AddLogging();
            services.AddLocalization();
            services.AddOneCore().Configure(o =>
            {
                o.PasswordPepper = "pepper";
                o.ResetPasswordTokenKey = "a reset-password token key of 32+ bytes";
                configure?.Invoke(o);
            });
            services.AddInMemoryRepos();
            // Returns the provider of a scope so that scoped services resolve. The root provider
            // and the scope are left undisposed.
            return services.BuildServiceProvider().CreateScope().ServiceProvider;
        }

        public static T Ok<T, TErr>(FSharpResult<T, TErr> result)
        {
            // On failure the error value is shown as the assertion message.
            Assert.True(result.IsOk, $"{result.ErrorValue}");
            return result.ResultValue;
        }

        /// <summary>
        /// Only for results whose error is IDomainErr. It compares the error's Code string, such as
        /// "400" or "404".
        /// </summary>
        public static void Err<T>(string code, FSharpResult<T, IDomainErr> result)
        {
            Assert.True(result.IsError);
            Assert.Equal(code, result.ErrorValue.Code);
        }

        /// <summary>
        /// Extension on the provider that adds a claim entity and fails the test if that is
        /// rejected.
        /// </summary>
        public static async Task<ClaimEntity> AddClaimEntityAsync(this IServiceProvider sp, string type, string value) =>
            Ok(await sp.GetRequiredService<IClaimEntityBiz>().AddAsync(new Input_AddClaimEntity(type, value)));
    }
}
