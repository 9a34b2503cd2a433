/*
 * Implements user account operations over IUserRepo: login checks by account and password or by
 * card number, listing and loading users, creation, profile and status updates, password changes,
 * building a user's claim list, and issuing and checking reset-password tokens. Failures come back
 * as FSharpResult errors carrying localized messages rather than exceptions. Mutating methods load
 * the user, change the loaded entity and then call SaveChangesAsync. Passwords are always stored
 * as IPasswordHasher output over a per-user salt, and the reset-token key is derived once from
 * OneSettings and cached on the instance.
 */
using System;
using Microsoft.Extensions.Options;
using FenbeRen.One.Shared;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;
using FenbeRen.Zero.Shared;
using System.Linq.Expressions;
using FenbeRen.One.Claims;
using Microsoft.FSharp.Core;
using FenbeRen.One.Roles;
using Itminus.FSharpExtensions;

namespace FenbeRen.One.Users
{
    /// <summary>
    /// 用户相关的业务逻辑实现类
    /// </summary>
    internal class DefaultUserManager : IUserManager
    {
        private readonly IStringLocalizer<DefaultUserManager> _localizer;
        private readonly IUserRepo _userRepo;
        private readonly IClaimEntityRepo _claimsRepo;
        private readonly IRoleQry _roleQry;
        private readonly IPasswordHasher _passwordHasher;
        private readonly OneSettings _settings;
        /// <summary>
        /// Holds the cached signing key for reset-password tokens; it is null until
        /// ResetPasswordTokenKey first succeeds.
        /// </summary>
        private byte[]? _resetPasswordTokenKey;

        public DefaultUserManager(IStringLocalizer<DefaultUserManager> localizer, IUserRepo userRepo, IClaimEntityRepo claimsRepo, IRoleQry roleQry, IPasswordHasher passwordHasher, IOptions<OneSettings> opts){
            _localizer = localizer;
            _userRepo = userRepo;
            _claimsRepo = claimsRepo;
            this._roleQry = roleQry;
            _passwordHasher = passwordHasher;
            _settings = opts.Value;
        }


        /// <summary>
        /// The card lookup does no password check: a found card whose user has status 0 is enough
        /// to return that user.
        /// </summary>
        public async Task<FSharpResult<User, string>> ValidateCardNoAsync(string cardNo) {
            var user = await _userRepo.GetFirstUserByCardNoAsync(cardNo);
            if (user == null)
            {
                return FSharpResultFactory.ToErrResult<User, string>(_localizer["账号或密码错误或已删除"]);
            }
            // Any status other than 0 rejects the card, and the status code is shown in the
            // message. DisableUserAsync sets -1 and EnableUserAsync sets 0.
            if (user.Status != 0)
            {
                return FSharpResultFactory.ToErrResult<User, string>(_localizer["用户账户异常(状态码={0})。请联系管理员！", user.Status]);
            }
            return FSharpResultFactory.ToOkResult<User, string>(user);     
        }

        /// <summary>
        /// 验证用户登陆
        /// </summary>
        /// <param name="account">账号</param>
        /// <param name="password">登陆密码（注意这里的密码是以明文传入的)</param>
        public async Task<FSharpResult<User,string>> ValidateUserAsync(string account, string password)
        {
            var user = await _userRepo.GetFirstUserByAccountAsync(account, false);
            if (user == null)
            {
                return FSharpResultFactory.ToErrResult<User,string>(_localizer["账号或密码错误或用户不存在"]);
            }
            // The stored hash is recomputed from the supplied plaintext and the user's own salt,
            // then compared as strings. The password is checked before the status, so a disabled
            // account gets the same message as a wrong password.
            if (user.Password != _passwordHasher.ComputeHash(password, user.Salt)){
                return FSharpResultFactory.ToErrResult<User,string>(_localizer["用户名或密码错误"]);
            }
            if (user.Status != 0)
            {
                return FSharpResultFactory.ToErrResult<User,string>(_localizer["用户名或密码错误"]);
            }
            return FSharpResultFactory.ToOkResult<User,string>(user);
        }

        public async Task<User?> GetUserMainAsync(string account){
            return await _userRepo.GetFirstUserByAccountAsync(account, true);
        }

        public async Task<bool> UserExistsAsync(string accout)
        {
            var user = await _userRepo.GetFirstUserByAccountAsync(accout, true);
            return user != null;
        }

        public async Task<PagedList<User>> ListUsersAsync(int page, int pagesize, Expression<Func<User,bool>> predict){
            return await _userRepo.PaginateAsync(page, pagesize, predict);
        }

        /// <summary>
        /// An unknown account yields an empty list with no name claims at all. Otherwise the order
        /// is the user's own claims, then the claims of child roles for each role claim, then
        /// NameIdentifier set to the account and Name set to the user's name.
        /// </summary>
        public async Task<IList<Claim>> LoadUserClaimsAsync(string account){
            var user = await _userRepo.LoadUserWithClaimsAsync(account, false);
            if (user == null) {
                return new List<Claim>();
            }
            // UserClaims may be null, and links may lack a loaded ClaimEntity. Both cases reduce
            // to an empty or filtered list, so the Claim mapping below never receives a null
            // entity.
            IList<ClaimEntity>? claimEntities = user.UserClaims?.Select(uc => uc.ClaimEntity)?.Where( c => c != null )?.ToList();
            if (claimEntities == null) {
                claimEntities = new List<ClaimEntity>();
            }
            var result = new List<Claim>();
            result.AddRange(claimEntities.Select(c => new Claim(c.ClaimType, c.ClaimValue)));
            // 如果用户选定了某些Role，顺便将选中的Role和所有子角色
            foreach(var c in claimEntities){
                if (ClaimTypes.Role == c.ClaimType) {
                    // Children are looked up by the role ClaimEntity's Id. The selected role
                    // itself was already added above, so only the roles returned by
                    // ListChildrenAsync are appended here.
                    var childrenRoles = await _roleQry.ListChildrenAsync(c.Id);
                    result.AddRange(childrenRoles.Select(c => new Claim(c.ClaimType, c.ClaimValue)));
                }
            }
            result.Add(new Claim(ClaimTypes.NameIdentifier, account));
            result.Add(new Claim(ClaimTypes.Name,user.Name));
            return result;
        }

        /// <summary>
        /// Checks run in the order card number, account, then role, and the first conflict is
        /// returned without creating anything. The card check only runs for a non-empty usercode,
        /// and role must match an existing role claim, which becomes the new user's only initial
        /// claim.
        /// </summary>
        public async Task<FSharpResult<User, string>> CreateUserAsync(string account, string password, string name, string? usercode, string? role)
        {
            if (!string.IsNullOrEmpty(usercode))
            {
                var existedUserWithCardNo = await _userRepo.GetFirstUserByCardNoAsync(usercode);
                if (existedUserWithCardNo != null)
                {
                    return FSharpResultFactory.ToErrResult<User,string>(_localizer["同样的卡号已经被分配给了{0}！",existedUserWithCardNo.Account]);
                }
            }
            var existed = await _userRepo.GetFirstUserByAccountAsync(account,false);
            if (existed != null){
                return FSharpResultFactory.ToErrResult<User, string>(_localizer["账号名={0}已经存在或者已经被禁用！",existed.Account]);
            }
            ClaimEntity? claim = null;
            if (!string.IsNullOrEmpty(role)){
                claim = await _claimsRepo.FindClaimByRoleAsync(role);
                if (claim == null) {
                    return FSharpResultFactory.ToErrResult<User,string>(_localizer["Claim/Role={0}不存在！", role]);
                }
            }

            // Each user gets a fresh GUID string as salt, so equal passwords produce different
            // hashes. ChangePasswordAsync later reuses this same salt.
            var salt = Guid.NewGuid().ToString();
            var hashed = _passwordHasher.ComputeHash(password, salt);
            var user = new User{
                Account = account,
                Password = hashed,
                Name = name,
                Code = usercode,
                Salt = salt,
            };
            await _userRepo.CreateUserWithClaimAsync(user,claim,true);
            return FSharpResultFactory.ToOkResult<User, string>(user);
        }

        /// <summary>
        ///  Customizable user creation. This overload allows callers to customize the user 
        ///  before saving changes.
        /// </summary>
        /// <param name="account"></param>
        /// <param name="password"></param>
        /// <param name="name"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public async Task<FSharpResult<User, string>> CreateUserAsync(string account, string password, string name, Action<User>? action){
    

            // Unlike the other overload, this one makes no card-number or role check. The action
            // runs after hashing and before saving, so anything it sets on the user, including
            // Code, is stored as is.
            var existed = await _userRepo.GetFirstUserByAccountAsync(account,false);
            if (existed != null){
                return FSharpResultFactory.ToErrResult<User, string>(_localizer["账号名={0}已经存在或者已经被禁用！",account]);
            }

            var salt = Guid.NewGuid().ToString();
            var hashed = _passwordHasher.ComputeHash(password, salt);
            var user = new User{
                Account = account,
                Password = hashed,
                Name = name,
                Salt = salt,
            };
            action?.Invoke(user);
            await _userRepo.CreateUserWithClaimAsync(user, null, true);
            return FSharpResultFactory.ToOkResult<User, string>(user);

        }
        /// <summary>
        /// 更改用户信息
        /// </summary>
        /// <param name="input"></param>
        public async Task<FSharpResult<User, string>> UpdateProfileAsync(Input_UpdateUserProfile input){
            var user = await _userRepo.GetFirstUserByAccountAsync(input.Account, true);
            if (user == null){
                return FSharpResultFactory.ToErrResult<User, string>(_localizer["账号={0}不存在！",input.Account]);
            }
            // Null fields mean "leave unchanged", while an empty string overwrites the field. A
            // new card number is rejected only if another user already holds it, and passing the
            // user's current code skips the lookup.
            if (input.UserCode != null && input.UserCode != user.Code){
                var other = await _userRepo.GetFirstUserByCardNoAsync(input.UserCode);
                if (other != null && other.Id != user.Id){
                    return FSharpResultFactory.ToErrResult<User, string>(_localizer["卡号({0})已经被账号({1})占用！",input.UserCode,other.Account]);
                }
                user.Code = input.UserCode;
            }
            if (input.Email != null){
                user.Email = input.Email;
            }
            if (input.Cellphone != null){
                user.Cellphone = input.Cellphone;
            }
            if (input.Remark != null){
                user.Remark = input.Remark;
            }
            // This single SaveChangesAsync writes all edits to the loaded user; an early error
            // return leaves nothing saved.
            await _userRepo.SaveChangesAsync();
            return FSharpResultFactory.ToOkResult<User, string>(user);
        }

        /// <summary>
        /// Enabling and disabling only toggle Status between 0 and -1, the value that
        /// ValidateUserAsync and ValidateCardNoAsync test.
        /// </summary>
        public async Task<FSharpResult<User, string>> EnableUserAsync(string account){
            var user = await _userRepo.GetFirstUserByAccountAsync(account, true);
            if (user == null){
                return FSharpResultFactory.ToErrResult<User, string>(_localizer["账号={0}不存在！",account]);
            }
            user.Status = 0;
            await _userRepo.SaveChangesAsync();
            return FSharpResultFactory.ToOkResult<User, string>(user);
        }

        public async Task<FSharpResult<User, string>> DisableUserAsync(string account){
            var user = await _userRepo.GetFirstUserByAccountAsync(account, true);
            if (user == null){
                return FSharpResultFactory.ToErrResult<User, string>(_localizer["账号={0}不存在！",account]);
            }
            user.Status = -1;
            await _userRepo.SaveChangesAsync();
            return FSharpResultFactory.ToOkResult<User, string>(user);
        }

        public async Task<FSharpResult<User, string>> SetLocalLoginBehavior(string account, bool allowed){
            var user = await _userRepo.GetFirstUserByAccountAsync(account, true);
            if (user == null){
                return FSharpResultFactory.ToErrResult<User, string>(_localizer["账号={0}不存在！",account]);
            }
            // Only the flag is stored; nothing in this class reads IsLocalLoginAllowed.
            user.IsLocalLoginAllowed = allowed;
            await _userRepo.SaveChangesAsync();
            return FSharpResultFactory.ToOkResult<User, string>(user);
        }


        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="account">用户账号</param>
        /// <param name="newPass">新的密码（密码为明文) </param>
        public async Task<FSharpResult<User,string>> ChangePasswordAsync(string account, string newPass)
        {
            // Only existence is checked here, not the old password or the status. The new hash
            // reuses the user's existing salt.
            var existed = await _userRepo.GetFirstUserByAccountAsync(account,true);
            if (existed == null)
            {
                return FSharpResultFactory.ToErrResult<User, string>(_localizer["账号名={0}不存在或者已经被禁用！",account]);
            }

            var newPassHashed = _passwordHasher.ComputeHash(newPass,existed.Salt);
            existed.Password = newPassHashed;
            await _userRepo.SaveChangesAsync();
            return FSharpResultFactory.ToOkResult<User, string>(existed);
        }

        /// <summary>
        /// 重置密码令牌的 HMAC-SHA256 签名密钥（惰性求值）。
        /// 优先取 OneSettings.ResetPasswordTokenKey，其次取 OneSettings.PasswordPepper；
        /// HMAC-SHA256 要求至少 32 字节密钥，否则拒绝签发/校验。
        /// </summary>
        private byte[] ResetPasswordTokenKey
        {
            get
            {
                // The key is resolved at most once per instance. Its length is counted in UTF-8
                // bytes, so 32 ASCII characters pass, while 10 three-byte CJK characters (30
                // bytes) throw. Nothing is cached when it throws, so every later call retries and
                // throws again.
                if (this._resetPasswordTokenKey == null)
                {
                    var keyString = this._settings.ResetPasswordTokenKey;
                    if (string.IsNullOrWhiteSpace(keyString))
                    {
                        keyString = this._settings.PasswordPepper;
                    }
                    if (string.IsNullOrWhiteSpace(keyString))
                    {
                        throw new InvalidOperationException(
                            "未配置 OneSettings.ResetPasswordTokenKey，且 OneSettings.PasswordPepper 为空，无法签发或校验重置密码令牌。");
                    }
                    var keyBytes = System.Text.Encoding.UTF8.GetBytes(keyString);
                    if (keyBytes.Length < 32)
                    {
                        throw new InvalidOperationException(
                            "重置密码令牌的签名密钥长度不足：HMAC-SHA256 的密钥至少需要 32 字节（来自 OneSettings.ResetPasswordTokenKey 或 PasswordPepper）。");
                    }
                    this._resetPasswordTokenKey = keyBytes;
                }
                return this._resetPasswordTokenKey;
            }
        }

        /// <summary>
        /// Both token methods go through the cached key, so a missing or short key surfaces as
        /// InvalidOperationException here rather than at construction.
        /// </summary>
        public string GenerateResetPasswordToken(string account, int expires = 12)
        {
            return ResetPasswordTokenCodec.Generate(ResetPasswordTokenKey, account, expires);
        }

        public bool ValidateResetPasswordToken(string account, string token)
        {
            return ResetPasswordTokenCodec.Validate(ResetPasswordTokenKey, account, token);
        }
    }
}
