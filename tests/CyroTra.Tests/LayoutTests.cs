/*
 * Tests layout templates and style rules. LayoutTemplates saves, loads, lists and deletes template
 * definitions for an AppBaseCtx, while LayoutStyleRule and DocumentLayoutDataInfo are checked on
 * their own. The ProgramData collection keeps these tests from running at the same time as
 * ProgramDataTests, which changes the same environment variable.
 */
using System;
using System.IO;

using CyroTra.DocLayouts;

using Xunit;

namespace CyroTra.Tests
{
    [Collection("ProgramData")]
    public class LayoutTests
    {
        // AppBaseCtx keeps its data under %ProgramData%, so each test gets its own folder.
        private static LayoutTemplates NewTemplatesManager()
        {
            string dir = Path.Combine(Path.GetTempPath(), "CyroTraLayoutTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The variable belongs to the whole process, so it is set before the AppBaseCtx is
            // built.
            Environment.SetEnvironmentVariable("ProgramData", dir);
            return new LayoutTemplates(new AppBaseCtx("Word", "16.0", true, "1.0.0", dir));
        }

        [Fact]
        public void SavedTemplateLoadsBackWithItsRules()
        {
            LayoutTemplates mgr = NewTemplatesManager();
            LayoutTemplateDef template = mgr.GetDefaultLayoutTemplate("custom");
            template.Id = "tpl-1";
            template.Name = "Report";
            // A match rule is set on the first style rule so that the reload is checked for more
            // than the default values.
            template.StyleRules[0].SetMatchRule(@"^第[一二三]章");

            mgr.SaveLayoutTemplate(template);
            mgr.SetLastLayoutTemplateId(template.Id);
            // The id is passed through SetLastLayoutTemplateId and read back, so the load also
            // checks that the stored last id is the one just saved.
            LayoutTemplateDef loaded = mgr.GetLayoutTemplate(mgr.GetLastLayoutTemplateId());

            Assert.Equal(1, mgr.CountDocLayoutTemplates());
            Assert.Equal("Report", Assert.Single(mgr.GetDocLayoutTemplates()).Name);
            Assert.Equal(template.StyleRules.Count, loaded.StyleRules.Count);
            Assert.Equal(@"^第[一二三]章", loaded.StyleRules[0].GetMatchRule());
            // The default template's body_text rule is expected to keep a fixed row height after
            // the save and load.
            Assert.Equal(EnumRowHeightType.Fixed, loaded.GetStyleRule("body_text").Format.Paragraph.RowHeightType);
        }

        [Fact]
        public void UnknownOrDeletedTemplateIsNull()
        {
            LayoutTemplates mgr = NewTemplatesManager();
            mgr.ResetDefaultLayoutTemplates();
            string id = mgr.GetDefaultLayoutTemplateId();

            Assert.NotNull(mgr.GetLayoutTemplate(id));
            Assert.True(mgr.DeleteLayoutTemplate(id));
            Assert.Null(mgr.GetLayoutTemplate(id));
            // Deleting the same id a second time returns false rather than throwing.
            Assert.False(mgr.DeleteLayoutTemplate(id));
        }

        [Fact]
        public void MatchRuleIsStoredEncodedAndMatchesDecoded()
        {
            string pattern = @"^\d{4}年\d{1,2}月\d{1,2}日$";
            var rule = new LayoutStyleRule { MatchRule = LayoutStyleRule.EncodeMatchRule(pattern) };

            // MatchRule holds the encoded form, and GetMatchRule and GetMatchRuleCompiled decode
            // it; an empty pattern compiles to null.
            Assert.NotEqual(pattern, rule.MatchRule);
            Assert.Equal(pattern, rule.GetMatchRule());
            Assert.Matches(rule.GetMatchRuleCompiled(), "2024年5月18日");
            Assert.Null(new LayoutStyleRule { MatchRule = LayoutStyleRule.EncodeMatchRule("") }.GetMatchRuleCompiled());
        }

        [Fact]
        public void CharacterRuleWithoutScopesAppliesInEveryParagraphRule()
        {
            var rule = new LayoutStyleRule();
            // With no character scopes, a rule applies to any paragraph style; once one scope is
            // added, it applies only to that scope.
            Assert.True(rule.IsInCharacterScopes("正文"));

            rule.CharacterScopes.Add("标题");
            Assert.True(rule.IsInCharacterScopes("标题"));
            Assert.False(rule.IsInCharacterScopes("正文"));
        }

        [Fact]
        public void RecognizedRowsMapToBuiltInRuleIds()
        {
            var heading = new DocumentLayoutDataInfo { LayoutData = new DocumentRowLayout { IsHeadingRow = true, HeadingLevel = 2 } };
            var plain = new DocumentLayoutDataInfo { LayoutData = new DocumentRowLayout() };

            // A heading row of level 2 maps to rule_heading_2, and a row that is not a heading
            // maps to rule_body_text.
            Assert.Equal("rule_heading_2", heading.ConvertCloudRuleToLocalStyleRule());
            Assert.Equal("rule_body_text", plain.ConvertCloudRuleToLocalStyleRule());
        }
    }
}
