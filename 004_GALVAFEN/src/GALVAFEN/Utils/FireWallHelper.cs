/*
 * Adds Windows Firewall allow rules through the HNetCfg COM objects, either for one executable or
 * for a set of local ports. Both helpers scan the current policy's rules before adding, so
 * repeated calls do not pile up copies. NetFwAddApps skips a rule identical to the one it would
 * add, while NetFwAddPorts keeps one rule per direction and protocol and rewrites that rule in
 * place.
 */
using NetFwTypeLib;
using System;

namespace GALVAFEN.Utils
{
    public class FireWallHelper
    {
        /// <summary>
        /// Creates an inbound and an outbound allow rule for the executable, each named and
        /// described by name. Each is added only if no existing rule matches it.
        /// </summary>
        public static void NetFwAddApps(string name, string executablePath)
        {
            INetFwPolicy2 firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));
            INetFwRule2 firewallRule = (INetFwRule2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
            firewallRule.Name = name;
            firewallRule.Description = name;
            firewallRule.ApplicationName = executablePath;
            firewallRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
            firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
            firewallRule.Enabled = true;
            // 256 is the value of NET_FW_IP_PROTOCOL_ANY, so the rule is not limited to one
            // protocol.
            firewallRule.Protocol = 256;
            bool hasRule = false;
            foreach ( INetFwRule2 firewallRule2 in firewallPolicy.Rules ) {
                // A rule counts as present only when all seven properties match. A rule with the
                // same name but another path, direction or state does not count, and another rule
                // with that name is added beside it.
                if ( firewallRule.Name == firewallRule2.Name && firewallRule.Description == firewallRule2.Description && firewallRule.ApplicationName == firewallRule2.ApplicationName && firewallRule.Direction == firewallRule2.Direction && firewallRule.Action == firewallRule2.Action && firewallRule.Enabled == firewallRule2.Enabled && firewallRule.Protocol == firewallRule2.Protocol ) {
                    hasRule = true;
                    break;
                }
            }
            if ( !hasRule ) {
                firewallPolicy.Rules.Add(firewallRule);
            }
            // A rule has only one direction, so the outbound rule is a second object, checked
            // against the policy on its own.
            INetFwRule2 firewallRule1 = (INetFwRule2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
            firewallRule1.Name = name;
            firewallRule1.Description = name;
            firewallRule1.ApplicationName = executablePath;
            firewallRule1.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT;
            firewallRule1.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
            firewallRule1.Enabled = true;
            firewallRule1.Protocol = 256;
            hasRule = false;
            foreach ( INetFwRule2 firewallRule2 in firewallPolicy.Rules ) {
                if ( firewallRule1.Name == firewallRule2.Name && firewallRule1.Description == firewallRule2.Description && firewallRule1.ApplicationName == firewallRule2.ApplicationName && firewallRule1.Direction == firewallRule2.Direction && firewallRule1.Action == firewallRule2.Action && firewallRule1.Enabled == firewallRule2.Enabled && firewallRule1.Protocol == firewallRule2.Protocol ) {
                    hasRule = true;
                    break;
                }
            }
            if ( !hasRule ) {
                firewallPolicy.Rules.Add(firewallRule1);
            }
        }

        /// <summary>
        /// Keeps one rule per direction and protocol, named
        /// noloports_&lt;in|out&gt;_&lt;protocol&gt;, whose local ports are the given list. A later
        /// call for the same pair replaces the ports rather than adding to them.
        /// </summary>
        public static void NetFwAddPorts(NET_FW_IP_PROTOCOL_ protocolType, NET_FW_RULE_DIRECTION_ direction, params int[] ports)
        {
            string strProType = "any";
            // Protocol values other than the three listed keep "any" in the rule name, but the
            // rule's Protocol still gets the raw value.
            switch ( protocolType ) {
                case NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP:
                    strProType = "udp";
                    break;
                case NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP:
                    strProType = "tcp";
                    break;
                case NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_ANY:
                    strProType = "any";
                    break;
            }

            string strDir = direction == NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN ? "in" : "out";
            string strRuleName = "noloports_" + strDir + "_" + strProType;
            bool hasRule = false;
            INetFwPolicy2 firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));
            // Ports 5000 and 5001 become "5000,5001". The existing rule's LocalPorts is compared
            // with this as an exact string.
            string strPorts = string.Join(",", ports);
            foreach ( INetFwRule2 firewallRule2 in firewallPolicy.Rules ) {
                if ( strRuleName == firewallRule2.Name ) {
                    // Any single difference rewrites all five properties. The search stops at the
                    // first rule with the name, so later rules with the same name are left alone.
                    if ( firewallRule2.Direction != direction || firewallRule2.Action != NET_FW_ACTION_.NET_FW_ACTION_ALLOW || !firewallRule2.Enabled || firewallRule2.Protocol != (int)protocolType || firewallRule2.LocalPorts != strPorts.ToString() ) {
                        firewallRule2.Direction = direction;
                        firewallRule2.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                        firewallRule2.Enabled = true;
                        firewallRule2.Protocol = (int)protocolType;
                        firewallRule2.LocalPorts = strPorts.ToString();
                    }
                    hasRule = true;
                    break;
                }
            }
            if ( !hasRule ) {
                INetFwRule2 FirewallRule = (INetFwRule2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
                FirewallRule.Name = strRuleName;
                FirewallRule.Description = strRuleName;
                FirewallRule.Direction = direction;
                FirewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                FirewallRule.Enabled = true;
                FirewallRule.Protocol = (int)protocolType;
                FirewallRule.LocalPorts = strPorts.ToString();
                firewallPolicy.Rules.Add(FirewallRule);
            }
        }
    }
}
