/*
 * Tests the function-resource service. Resources are added under a parent and found by unique
 * name. Allowed permission claims are allowed, removed or replaced as a whole list, and a resource
 * is removed through the static command. Bad input, a name already in use or a missing parent
 * gives "400". An unknown resource id gives "404".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenbeRen.One.FuncResources;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static FenbeRen.One.Tests.Host;

namespace FenbeRen.One.Tests
{
    public class FuncResourceTests
    {
        private readonly IServiceProvider _sp = Services();
        private IFuncResourceBiz Biz => _sp.GetRequiredService<IFuncResourceBiz>();

        /// <summary>
        /// Adds "root" through the command-argument input, not the Input type. In a fresh store it
        /// is the first resource.
        /// </summary>
        private async Task<FuncResource> AddRootAsync() => Ok(await Biz.AddFuncResourceAsync(new CmdArgs_AddFuncResource("root", 0)));

        /// <summary>
        /// Turns allowed claims into (type, value) tuples so the tests can compare them in order
        /// with expected arrays.
        /// </summary>
        private static IEnumerable<(string, string)> Allowed(FuncResource r) => r.AllowedClaims.Select(c => (c.Type, c.Value));

        [Fact]
        public async Task AddUnderParent_AllowRemoveReplaceClaims_RemoveResource()
        {
            var root = await AddRootAsync();
            var child = Ok(await Biz.AddFuncResourceAsync(new Input_AddFuncResource { UniqueName = "orders", ParentId = root.Id, Url = "/orders" }));
            Assert.Equal((root.Id, "/orders"), (child.ParentId, child.Url));
            // The lookup by unique name must return the very instance that was added.
            Assert.Same(child, await _sp.GetRequiredService<IFuncResourceRepo>().LoadResourceAsync("orders"));
            // A resource added with no ParentId is expected to end up with ParentId 1.
            Assert.Equal(1, Ok(await Biz.AddFuncResourceAsync(new Input_AddFuncResource { UniqueName = "users" })).ParentId);

            var permission = new Input_FuncResource_ClaimPermission(child.Id, "perm", "read");
            Assert.Equal(new[] { ("perm", "read") }, Allowed(Ok(await Biz.AllowPermissionClaimAsync(permission))));
            Assert.Empty(Ok(await Biz.RemovePermissionClaimAsync(permission)).AllowedClaims);

            // The child has no claims after the removal above, so the result must hold exactly the
            // two given items, in order.
            var replaced = Ok(await Biz.ReplacePermissionClaimsAsync(new Input_FuncResource_ReplaceClaimPermissions(child.Id, new List<ClaimItem>
            {
                new ClaimItem { ClaimType = "perm", ClaimValue = "a" },
                new ClaimItem { ClaimType = "perm", ClaimValue = "b" },
            })));
            Assert.Equal(new[] { ("perm", "a"), ("perm", "b") }, Allowed(replaced));

            // Removal calls the static command directly with the resource object, not the async
            // service, and returns the resource flagged IsDeleted.
            Assert.True(Ok(FuncResourceCmds.RemoveFuncResource(new CmdArgs_RemoveFuncResource(child))).IsDeleted);
        }

        [Fact]
        public async Task Errors_NameUsed_MissingParent_BadPermissionInput_UnknownResource()
        {
            var root = await AddRootAsync();
            // The name "root" is already taken, so this fails with 400 even under a valid parent.
            Err("400", await Biz.AddFuncResourceAsync(new Input_AddFuncResource { UniqueName = "root", ParentId = root.Id }));
            // A parent id that does not exist gives 400 here, not 404.
            Err("400", await Biz.AddFuncResourceAsync(new Input_AddFuncResource { UniqueName = "orders", ParentId = 99 }));

            // Id 0, an empty type or an empty value give 400 before any lookup result matters. The
            // unknown id 99 gives 404.
            Err("400", await Biz.AllowPermissionClaimAsync(new Input_FuncResource_ClaimPermission(0, "perm", "read")));
            Err("400", await Biz.AllowPermissionClaimAsync(new Input_FuncResource_ClaimPermission(root.Id, "", "read")));
            Err("400", await Biz.RemovePermissionClaimAsync(new Input_FuncResource_ClaimPermission(root.Id, "perm", "")));
            Err("400", await Biz.ReplacePermissionClaimsAsync(new Input_FuncResource_ReplaceClaimPermissions(0, new List<ClaimItem>())));
            Err("404", await Biz.AllowPermissionClaimAsync(new Input_FuncResource_ClaimPermission(99, "perm", "read")));
            Err("404", await Biz.ReplacePermissionClaimsAsync(new Input_FuncResource_ReplaceClaimPermissions(99, new List<ClaimItem>())));
            // None of the failed permission calls added a claim to root.
            Assert.Empty(root.AllowedClaims);
        }
    }
}
