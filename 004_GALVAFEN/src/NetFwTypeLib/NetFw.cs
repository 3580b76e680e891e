/*
 * Declares embedded COM interop types for the Windows Firewall API. TypeIdentifier lets these
 * local copies stand in for the system type library's types by type equivalence. Getting a policy
 * object's Rules collection and calling Add with a filled-in rule object is how a new rule takes
 * effect. Each rule property maps to a COM dispatch member by its DispId. Protocol is a plain int,
 * so NET_FW_IP_PROTOCOL_ values must be cast to it. Direction and Action take the enums declared
 * here directly.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NetFwTypeLib {
    /// <summary>
    /// 执行操作的防火墙规则操作。
    /// </summary>
    [TypeIdentifier("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_ACTION_")]
    public enum NET_FW_ACTION_ {
        /// <summary>
        /// 阻止防火墙规则操作。
        /// </summary>
        NET_FW_ACTION_BLOCK = 0,
        /// <summary>
        /// 允许防火墙规则操作。
        /// </summary>
        NET_FW_ACTION_ALLOW = 1,
        /// <summary>
        /// 最大防火墙规则操作。
        /// </summary>
        NET_FW_ACTION_MAX = 2
    }

    /// <summary>
    /// 防火墙规则支持的 IP 协议版本的协议。
    /// </summary>
    [TypeIdentifier("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_IP_PROTOCOL_")]
    public enum NET_FW_IP_PROTOCOL_ {
        /// <summary>
        /// TCP 协议。
        /// </summary>
        NET_FW_IP_PROTOCOL_TCP = 6,
        /// <summary>
        /// UDP 协议。
        /// </summary>
        NET_FW_IP_PROTOCOL_UDP = 17,
        /// <summary>
        /// 任何的 IP 协议。
        /// </summary>
        NET_FW_IP_PROTOCOL_ANY = 0x100
    }

    /// <summary>
    /// 防火墙规则的方向。
    /// </summary>
    [TypeIdentifier("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_RULE_DIRECTION_")]
    public enum NET_FW_RULE_DIRECTION_ {
        /// <summary>
        /// 入口防火墙规则。
        /// </summary>
        NET_FW_RULE_DIR_IN = 1,
        /// <summary>
        /// 出口防火墙规则。
        /// </summary>
        NET_FW_RULE_DIR_OUT = 2,
        /// <summary>
        /// 最大规则方向。
        /// </summary>
        NET_FW_RULE_DIR_MAX = 3
    }

    /// <summary>
    /// 使用 2.0 防火墙 API 管理防火墙规则。
    /// </summary>
    [ComImport]
    [Guid("98325047-C671-4174-8D81-DEFCD3F03186")]
    [TypeIdentifier]
    public interface INetFwPolicy2 {
        /// <summary>
        /// 接和规则添加到策略中。
        /// </summary>
        [DispId(7)]
        INetFwRules Rules { [MethodImpl(MethodImplOptions.InternalCall), DispId(7), TypeLibFunc(1)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    /// <summary>
    /// 包含 2.0 防火墙规则的所有属性。
    /// </summary>
    [ComImport]
    [Guid("9C27C8DA-189B-4DDE-89F7-8B39A316782C")]
    [TypeIdentifier]
    public interface INetFwRule2 : INetFwRule
    {
        /// <summary>
        /// 防火墙规则的名称。
        /// </summary>
        [DispId(1)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall), DispId(1), TypeLibFunc(1)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(1), TypeLibFunc(1)] set; }
        /// <summary>
        /// 防火墙规则的说明。
        /// </summary>
        [DispId(2)]
        string Description { [MethodImpl(MethodImplOptions.InternalCall), DispId(2), TypeLibFunc(1)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(2), TypeLibFunc(1)] set; }
        /// <summary>
        /// 防火墙规则的应用程序名称。如果规则是针对所有应用程序，则该属性为 null。有关更多信息，请参阅 INetFwRule2.ApplicationName。
        /// </summary>
        [DispId(3)]
        string ApplicationName { [MethodImpl(MethodImplOptions.InternalCall), DispId(3), TypeLibFunc(1)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(3), TypeLibFunc(1)] set; }
        /// <summary>
        /// 防火墙规则的协议版本或协议号。
        /// </summary>
        [DispId(5)]
        int Protocol { [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(1)] get; [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(1)] set; }
        /// <summary>
        /// 规范本地端口的防火墙规则。
        /// </summary>
        [DispId(6)]
        string LocalPorts { [MethodImpl(MethodImplOptions.InternalCall), DispId(6), TypeLibFunc(1)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(6), TypeLibFunc(1)] set; }
        /// <summary>
        /// 防火墙规则的方向。
        /// </summary>
        [DispId(11)]
        NET_FW_RULE_DIRECTION_ Direction { [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(1)] get; [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(1)] set; }
        /// <summary>
        /// 防火墙规则是活动的还是未激活的。
        /// </summary>
        [DispId(14)]
        bool Enabled { [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(1)] get; [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(1)] set; }
        /// <summary>
        /// 规则适用的操作；允许流量或拒绝流量。
        /// </summary>
        [DispId(18)]
        NET_FW_ACTION_ Action { [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(1)] get; [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(1)] set; }
    }

    /// <summary>
    /// 包含防火墙规则的所有属性。
    /// </summary>
    [ComImport]
    [Guid("AF230D27-BABA-4E42-ACED-F524F22CFCE2")]
    [TypeIdentifier]
    public interface INetFwRule {
        /// <summary>
        /// 防火墙规则的名称。
        /// </summary>
        [DispId(1)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall), DispId(1), TypeLibFunc(1)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(1), TypeLibFunc(1)] set; }
        /// <summary>
        /// 防火墙规则的说明。
        /// </summary>
        [DispId(2)]
        string Description { [MethodImpl(MethodImplOptions.InternalCall), DispId(2), TypeLibFunc(1)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(2), TypeLibFunc(1)] set; }
        /// <summary>
        /// 防火墙规则的应用程序名称。如果规则是针对所有应用程序，则该属性为 null。有关更多信息，请参阅 INetFwRule2.ApplicationName。
        /// </summary>
        [DispId(3)]
        string ApplicationName { [MethodImpl(MethodImplOptions.InternalCall), DispId(3), TypeLibFunc(1)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(3), TypeLibFunc(1)] set; }
        /// <summary>
        /// 防火墙规则的协议版本或协议号。
        /// </summary>
        [DispId(5)]
        int Protocol { [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(1)] get; [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(1)] set; }
        /// <summary>
        /// 规范本地端口的防火墙规则。
        /// </summary>
        [DispId(6)]
        string LocalPorts { [MethodImpl(MethodImplOptions.InternalCall), DispId(6), TypeLibFunc(1)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(6), TypeLibFunc(1)] set; }
        /// <summary>
        /// 防火墙规则的方向。
        /// </summary>
        [DispId(11)]
        NET_FW_RULE_DIRECTION_ Direction { [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(1)] get; [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(1)] set; }
        /// <summary>
        /// 防火墙规则是活动的还是未激活的。
        /// </summary>
        [DispId(14)]
        bool Enabled { [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(1)] get; [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(1)] set; }
        /// <summary>
        /// 规则适用的操作；允许流量或拒绝流量。
        /// </summary>
        [DispId(18)]
        NET_FW_ACTION_ Action { [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(1)] get; [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(1)] set; }
    }

    /// <summary>
    /// Holds the rule collection. Add takes the rule as a COM interface, so either INetFwRule or
    /// INetFwRule2 can be passed. GetEnumerator uses the standard new-enum dispatch id, -4, and the
    /// EnumeratorToEnumVariantMarshaler custom marshaler. That marshaler wraps the native variant
    /// enumerator as a .NET IEnumerator, which lets a foreach over the collection work. The new
    /// modifier hides IEnumerable.GetEnumerator so this marshaled version is the one that runs.
    /// </summary>
    [ComImport]
    [Guid("9C4C6277-5027-441E-AFAE-CA1F542DA009")]
    [TypeIdentifier]
    public interface INetFwRules : IEnumerable {
        /// <summary>
        /// 指定的规则添加到集合。
        /// </summary>
        /// <param name="rule">要添加的<see cref="INetFwRule"/>或<see cref="INetFwRule2"/>。</param>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void Add([In, MarshalAs(UnmanagedType.Interface)] INetFwRule rule);
        /// <summary>
        /// 返回规则集合的枚举器。
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }
}
