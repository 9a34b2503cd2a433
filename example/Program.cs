// The library's one short example: a host's part and no more. It wires FenbeRen.One with the
// in-memory repositories from stubs/, runs a few jobs through the library's services and prints
// each result.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using FenbeRen.One;
using FenbeRen.One.ApiKeys;
using FenbeRen.One.Claims;
using FenbeRen.One.FuncResources;
using FenbeRen.One.Users;
using FenbeRen.Zero.Core;
using InMemoryRepos;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.FSharp.Core;

var services = new ServiceCollection();
services.AddLogging();
services.AddLocalization();
services.AddOneCore().Configure(o =>
{
    o.PasswordPepper = "example pepper";
    o.ResetPasswordTokenKey = "example reset-password token key of 32+ bytes";
});
services.AddInMemoryRepos();
using var provider = services.BuildServiceProvider();
using var scope = provider.CreateScope();
var sp = scope.ServiceProvider;

// 1. Claim entities: a role, a permission claim, and a child role under the role.
var claimEntities = sp.GetRequiredService<IClaimEntityBiz>();
var admin = Print("add role admin", await claimEntities.AddAsync(new Input_AddClaimEntity(ClaimTypes.Role, "admin")));
var permission = Print("add permission claim", await claimEntities.AddAsync(new Input_AddClaimEntity("permission", "orders.read")));
var auditor = Print("add role auditor", await claimEntities.AddAsync(new Input_AddClaimEntity(ClaimTypes.Role, "auditor")));
sp.GetRequiredService<InMemoryRoleQry>().AddChild(admin.Id, auditor);

// 2. A user with the role: sign-in with the right and with a wrong password, then its claims.
var users = sp.GetRequiredService<IUserManager>();
Print("create user alice", await users.CreateUserAsync("alice", "s3cret!", "Alice", "C-001", "admin"));
Print("sign in with the right password", await users.ValidateUserAsync("alice", "s3cret!"));
Print("sign in with a wrong password", await users.ValidateUserAsync("alice", "wrong"));
Console.WriteLine("claims of alice: " + Show(await users.LoadUserClaimsAsync("alice")));

// 3. An API key with the permission claim, loaded back by client and token as a host's
// authentication would, and the principal built for it.
var apiKeys = sp.GetRequiredService<IApiKeyBiz>();
var key = Print("create API key", await apiKeys.CreateAsync(new Input_ApiKey_Create { ClientIdentifier = "billing", Description = "example key", KeyType = ApiKeyType.Substation }));
Print("add permission claim to the key", await apiKeys.AddClaimAsync(new Input_ApiKey_ChangeClaim { ApiKeyId = key.Id, ClaimEntityId = permission.Id }));
var apiKeyRepo = sp.GetRequiredService<IApiKeyRepo>();
var principal = await apiKeyRepo.LoadClaimsPricipalAsync("ApiKey", await apiKeyRepo.LoadApiKeyAsync("billing", key.Token));
Console.WriteLine($"API key principal: authenticated={principal.Identity!.IsAuthenticated}, claims: {Show(principal.Claims)}");

// 4. A root function resource, one under it, and the permission claim allowed on it.
var resources = sp.GetRequiredService<IFuncResourceBiz>();
var root = Print("add root resource", await resources.AddFuncResourceAsync(new CmdArgs_AddFuncResource("root", parentId: 0)));
var orders = Print("add resource under root", await resources.AddFuncResourceAsync(new Input_AddFuncResource { UniqueName = "orders", ParentId = root.Id, Url = "/orders" }));
Print("allow permission claim on it", await resources.AllowPermissionClaimAsync(new Input_FuncResource_ClaimPermission(orders.Id, permission.ClaimType, permission.ClaimValue)));

static T Print<T, TErr>(string what, FSharpResult<T, TErr> result)
{
    Console.WriteLine(result.IsOk
        ? $"{what}: Ok {Describe(result.ResultValue)}"
        : $"{what}: Error {(result.ErrorValue is IDomainErr e ? $"{e.Code} {e.Message}" : result.ErrorValue)}");
    return result.ResultValue;
}

static string Describe(object? value) => value switch
{
    ClaimEntity c => $"ClaimEntity #{c.Id} {c.ClaimType}={c.ClaimValue}",
    User u => $"User #{u.Id} {u.Account} ({u.Name})",
    ApiKey k => $"ApiKey #{k.Id} client={k.ClientIdentifier} valid={k.Valid} claims={k.Claims.Count}",
    FuncResource r => $"FuncResource #{r.Id} {r.UniqueName} parent={r.ParentId} allowed=[{Show(r.AllowedClaims)}]",
    _ => $"{value}",
};

static string Show(IEnumerable<Claim> claims) => string.Join(", ", claims.Select(c => $"{c.Type}={c.Value}"));
