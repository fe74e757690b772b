/// <summary>
/// Base for user data components, where each hook is a virtual no-op and GetClientInfo returns an
/// empty UserExtraInfo, so subclasses override only the hooks they use.
/// </summary>
public class IUserComp
{
    // 核心数据读取逻辑
    public virtual void Parse(LocalUser self, string data) { }
    
    // 核心数据初始化逻辑
    public virtual void SetDefaultData(LocalUser self) { }
    
    public virtual void FreshOnLogin(LocalUser self) { }
    
    public virtual void ParseToClient(LocalUser self, ref UserExtraInfo extra) { }
    
    public virtual UserExtraInfo GetClientInfo() { return new UserExtraInfo();}        

    public virtual void SetNewVersion() { }
}
