/*
 * Tests adding, updating and removing claim entities, each a type and value pair, and the error
 * codes the service returns. Input problems such as an empty field, a repeated pair or id 0 give
 * "400". An id that does not exist gives "404".
 */
using System;
using System.Threading.Tasks;
using FenbeRen.One.Claims;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static FenbeRen.One.Tests.Host;

namespace FenbeRen.One.Tests
{
    public class ClaimEntityTests
    {
        private readonly IServiceProvider _sp = Services();
        private IClaimEntityBiz Biz => _sp.GetRequiredService<IClaimEntityBiz>();

        [Fact]
        public async Task AddUpdateRemove()
        {
            // The add input takes claim type then claim value, by position.
            var added = Ok(await Biz.AddAsync(new Input_AddClaimEntity("perm", "read")));
            // The repository lookup by type and value must return the same instance the service
            // created.
            Assert.Same(added, await _sp.GetRequiredService<IClaimEntityRepo>().FindByClaimTypeAndValueAsync("perm", "read"));

            var updated = Ok(await Biz.UpdateAsync(new Input_UpdateClaimEntity { Id = added.Id, ClaimType = "perm", ClaimValue = "write" }));
            Assert.Equal(("perm", "write"), (updated.ClaimType, updated.ClaimValue));

            // Removing returns the entity flagged IsDeleted.
            var removed = Ok(await Biz.RemoveAsync(new Input_RemoveClaimEntity { Id = added.Id }));
            Assert.True(removed.IsDeleted);
        }

        [Fact]
        public async Task Errors_EmptyFields_Duplicate_IdZero_UnknownId()
        {
            Err("400", await Biz.AddAsync(new Input_AddClaimEntity("", "read")));
            Err("400", await Biz.AddAsync(new Input_AddClaimEntity("perm", "")));
            var added = Ok(await Biz.AddAsync(new Input_AddClaimEntity("perm", "read")));
            // Adding the same type and value again is rejected as a duplicate.
            Err("400", await Biz.AddAsync(new Input_AddClaimEntity("perm", "read")));

            Err("400", await Biz.UpdateAsync(new Input_UpdateClaimEntity { Id = added.Id, ClaimType = "", ClaimValue = "x" }));
            Err("400", await Biz.UpdateAsync(new Input_UpdateClaimEntity { Id = added.Id, ClaimType = "x", ClaimValue = "" }));
            // Id 0 gives 400, while an unknown nonzero id (99 below) gives 404.
            Err("400", await Biz.UpdateAsync(new Input_UpdateClaimEntity { Id = 0, ClaimType = "x", ClaimValue = "y" }));
            Err("400", await Biz.RemoveAsync(new Input_RemoveClaimEntity { Id = 0 }));
            Err("404", await Biz.UpdateAsync(new Input_UpdateClaimEntity { Id = 99, ClaimType = "x", ClaimValue = "y" }));
            Err("404", await Biz.RemoveAsync(new Input_RemoveClaimEntity { Id = 99 }));
            // None of the failed calls changed the entity that was added earlier.
            Assert.Equal(("perm", "read", false), (added.ClaimType, added.ClaimValue, added.IsDeleted));
        }
    }
}
