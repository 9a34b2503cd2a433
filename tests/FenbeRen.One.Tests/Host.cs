using System;
using FenbeRen.One.Shared;
using InMemoryRepos;
using Microsoft.Extensions.DependencyInjection;

namespace FenbeRen.One.Tests
{
    /// <summary>
    /// Builds the services as a host joins the library: logging, localization, AddOneCore and the
    /// in-memory repositories.
    /// </summary>
    internal static class Host
    {
        public static ServiceProvider Build(Action<OneSettings>? configure = null)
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
            return services.BuildServiceProvider();
        }
    }
}
