/*
 * Data model for document layout templates read from JSON, plus the view model of the template
 * picker. LayoutTemplateDef holds page settings as nested objects and a list of style rules.
 * Lookups by rule id go through a lazily built dictionary, while name and scope queries scan the
 * list. GetLayoutRequestArgs turns the rules into key and description pairs, with domain-scoped
 * rules first. SelecLayoutTemplateViewModel holds the cards shown in the picker and raises
 * SelectedCardChanged when a card is chosen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Newtonsoft.Json;

namespace CyroTra.DocLayouts
{

    public class LayoutTemplateDef
    {
        [JsonProperty("version")]
        public float Version { get; set; } = 2;

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("dot_file")]
        public string Dotfile { get; set; }

        [JsonProperty("author")]
        public AuthorInfo Author { get; set; } = new AuthorInfo();

        [JsonProperty("signature")]
        public SignatureInfo Signature { get; set; } = new SignatureInfo();

        [JsonProperty("margin")]
        public TemplateMargin Margin { get; set; } = new TemplateMargin();

        [JsonProperty("page_number")]
        public TemplatePageNumber PageNumber { get; set; } = new TemplatePageNumber();

        [JsonProperty("page_row_col_22_28")]
        public Template2228Setting PageRowCol2228 { get; set; } = new Template2228Setting();

        [JsonProperty("style_rules")]
        public List<LayoutStyleRule> StyleRules { get; set; } = new List<LayoutStyleRule>();

        /// <summary>
        /// Index from RuleId to rule, filled from StyleRules on the first lookup. Json.NET skips it
        /// because it is private and has no JsonProperty.
        /// </summary>
        private Dictionary<string, LayoutStyleRule> _styleRuleMap = new Dictionary<string, LayoutStyleRule>();

        /// <summary>
        /// Fills the index only while it is empty, so later calls do nothing. If two rules share a
        /// RuleId, the later one in the list wins. While StyleRules is empty the index stays empty,
        /// and the fill is attempted again on each call.
        /// </summary>
        private void InitStyleRuleMap()
        {
            if (_styleRuleMap.Count == 0)
            {
                foreach (LayoutStyleRule rule in StyleRules)
                {
                    _styleRuleMap[rule.RuleId] = rule;
                }
            }
        }

        /// <summary>
        /// Tries the id as given and then with a "rule_" prefix, so "body_text" finds a rule stored
        /// as "rule_body_text". Returns null when neither key exists.
        /// </summary>
        public LayoutStyleRule GetStyleRule(string ruleId)
        {
            lock (this)
            {
                InitStyleRuleMap();
            }

            if (_styleRuleMap.ContainsKey(ruleId))
            {
                return _styleRuleMap[ruleId];
            }

            string ruleKey = "rule_" + ruleId;
            if (_styleRuleMap.ContainsKey(ruleKey))
            {
                return _styleRuleMap[ruleKey];
            }

            return null;
        }

        /// <summary>
        /// Removes every rule with that id from the list, then clears and rebuilds the index so
        /// that GetStyleRule no longer returns the removed rule.
        /// </summary>
        public bool DeleteStyleRule(string ruleId)
        {
            StyleRules.RemoveAll(x => x.RuleId == ruleId);
            lock (this)
            {
                _styleRuleMap.Clear();
                InitStyleRuleMap();
            }
            return false;
        }

        /// <summary>
        /// A null or empty scope returns every rule id. Otherwise only rules whose StyleScope
        /// equals the scope exactly, case included, are returned. Each call builds a new list, so
        /// callers can change it without touching StyleRules.
        /// </summary>
        public List<string> GetStyleRuleIdList(string scope=null)
        {
            if (string.IsNullOrEmpty(scope))
            {
                return StyleRules.Select(x => x.RuleId).ToList();
            }
            return StyleRules.Where(x => x.StyleScope == scope).Select(x => x.RuleId).ToList();
        }

        /// <summary>
        /// Uses the same scope rule as GetStyleRuleIdList. The list is new, but the rule objects in
        /// it are shared, so editing a returned rule changes the template.
        /// </summary>
        public List<LayoutStyleRule> GetStyleRuleList(string scope = null)
        {
            if (string.IsNullOrEmpty(scope))
            {
                return StyleRules.ToList();
            }
            return StyleRules.Where(x => x.StyleScope == scope).ToList();
        }


        /// <summary>
        /// Names follow StyleRules order and can repeat when two rules share a name.
        /// </summary>
        public List<string> GetStyleRuleNameList(string scope = null)
        {
            if (string.IsNullOrEmpty(scope))
            {
                return StyleRules.Select(x => x.Name).ToList();
            }
            return StyleRules.Where(x => x.StyleScope == scope).Select(x => x.Name).ToList();
        }

        /// <summary>
        /// Without a ruleId, any rule with that name counts as a match. With one, that rule is left
        /// out, so keeping a rule's own current name is not reported as a clash.
        /// </summary>
        public bool IsExistsRuleName(string name, string ruleId=null)
        {
            if (string.IsNullOrEmpty(ruleId))
            {
                return StyleRules.Exists(x => x.Name == name);
            }
            return StyleRules.Where(i => i.RuleId != ruleId).ToList().Exists(x => x.Name == name);
        }

        /// <summary>
        /// Builds one dictionary per rule, with "key" set to the rule name and "desc" set to its
        /// description parts joined by commas; "desc" is left out when that join is empty.
        /// Domain-scoped rules come first, then the rest in list order: rules A (domain), B (other)
        /// and C (domain) yield A, C, B.
        /// </summary>
        public List<Dictionary<string, string>> GetLayoutRequestArgs()
        {
            var list = new List<Dictionary<string, string>>();
            var domainStyleRule = GetStyleRuleList("domain");
            foreach (var rule in domainStyleRule)
            {
                // The body text, inline image field and default heading rules, and any rule named
                // "Content", are left out of both passes.
                if (rule.RuleId== "rule_body_text" || rule.RuleId == "rule_inline_image_field" || rule.RuleId == "rule_heading_default" || rule.Name == "Content")
                {
                    continue;
                }
                var argDic = new Dictionary<string, string>{ { "key", rule.Name } };
                var desc = string.Join(",",rule.RuleDescription);
                if (desc.Length > 0)
                {
                    argDic.Add("desc", desc);
                }
                list.Add(argDic);
            }

            foreach (var rule in StyleRules)
            {
                // Skips rules already added by the domain pass, so no rule appears twice.
                if (domainStyleRule.Exists(i => i.RuleId == rule.RuleId))
                {
                    continue;
                }
                if (rule.RuleId == "rule_body_text" || rule.RuleId == "rule_inline_image_field" || rule.RuleId == "rule_heading_default" || rule.Name == "Content")
                {
                    continue;
                }

                var argDic = new Dictionary<string, string> { { "key", rule.Name } };
                var desc = string.Join(",",rule.RuleDescription);
                if (desc.Length > 0)
                {
                    argDic.Add("desc", desc);
                }
                list.Add(argDic);
            }
            return list;
        }


    }

    public class TemplatePageNumber
    {
        [JsonProperty("allow_config")]
        public bool AllowConfig { get; set; }

        [JsonProperty("show")]
        public bool Show { get; set; }

        [JsonProperty("odd_even")]
        public bool OddEven { get; set; }

        [JsonProperty("position")]
        public string Position { get; set; }

        [JsonProperty("format")]
        public string Format { get; set; }

        [JsonProperty("font_family")]
        public string FontFamily { get; set; }

        [JsonProperty("font_size")]
        public float FontSize { get; set; }
    }

    public class TemplateMargin
    {
        [JsonProperty("allow_config")]
        public bool AllowConfig { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        [JsonProperty("top")]
        public float Top { get; set; }

        [JsonProperty("bottom")]
        public float Bottom { get; set; }

        [JsonProperty("left")]
        public float Left { get; set; }

        [JsonProperty("right")]
        public float Right { get; set; }
    }

    //page_row_col_22_28
    public class Template2228Setting
    {
        [JsonProperty("allow_config")]
        public bool AllowConfig { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }
    }

    //author
    public class AuthorInfo
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("wxid")]
        public string Wxid { get; set; }
    }

    public class RedLinesInfo
    {
        [JsonProperty("allow_config")]
        public bool AllowConfig { get; set; }

        [JsonProperty("header")]
        public RedLineDef Header { get; set; } = new RedLineDef();

        [JsonProperty("footer")]
        public RedLineDef Footer { get; set; } = new RedLineDef();
    }

    public class RedLineDef
    {
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        [JsonProperty("line_style")]
        public string LineStyle { get; set; } = "solid";

        [JsonProperty("thickness")]
        public float Thickness { get; set; } = 2;

        [JsonProperty("color")]
        public string Color { get; set; } = "#FF0000";
    }

    public class SignatureInfo
    {
        [JsonProperty("allow_config")]
        public bool AllowConfig { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        [JsonProperty("image_path")]
        public string ImagePath { get; set; }

        [JsonProperty("width")]
        public float Width { get; set; }

        [JsonProperty("height")]
        public float Height { get; set; }       
    }

    /// <summary>
    /// Display data for one picker card, built from a stored template.
    /// </summary>
    public class DocLayoutTemplateCard
    {
        public string TemplateId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public class SelecLayoutTemplateViewModel : MyNotifyPropertyChanged
    {
        public ObservableCollection<DocLayoutTemplateCard> DocLayoutTemplateCardList { get; set; }

        private DocLayoutTemplateCard _selectedCard;
        public DocLayoutTemplateCard SelectedCard
        {
            get { return _selectedCard; }
            set
            {
                // Only a different value raises PropertyChanged. Assigning null notifies but fires
                // no event, and selecting the same card again does nothing.
                if (_selectedCard != value)
                {
                    _selectedCard = value;
                    OnPropertyChanged(nameof(SelectedCard));

                    if (_selectedCard != null)
                        OnSelectedCardChanged(_selectedCard);
                }
            }
        }

        public event Action<DocLayoutTemplateCard> SelectedCardChanged;
        private void OnSelectedCardChanged(DocLayoutTemplateCard card)
        {
            // Assigning the same card again is stopped by the setter's equality check, so this
            // does not recurse. The event then fires once per change.
            SelectedCard = card;
            SelectedCardChanged?.Invoke(card);
        }
    }

}
