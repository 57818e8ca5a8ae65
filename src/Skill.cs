/*
 * Skill is a plain record of one skill, with a Style for where it is shown and a Feature code.
 * SkillList keeps one config string per skill group, read and written through StringUtils, and
 * Selected names the active group. Reset rebuilds VaildSkills from SkillDao for a given level, vip
 * and school, then opens locked slots in Swordman.Instance's groups.
 */
using System;
using System.Collections.Generic;
using System.Security;

using LitJson;

public class Skill
{

    public enum Style
    {
        PlayerSkill = 0,
        SkillList = 1,
        SkillSelector = 2
    }
    public int id;

    public int school;

    public int classify;

    public string name;

    public int lv;

    public int condition;

    public string comment;

    public int athletics;

    public int vip;

    public int lvup;

    public int icon;

    public int DisplayOrder;

    public Skill.Feature feature;

    public int fxid;

    public Skill.Style st = Skill.Style.SkillList;

    public enum Feature
    {
        DamageFree = 1,
        XuanYun = 2,
        Feijianzhuiji = 3,
        Jianmoti = 4,
        Huandiewu = 5,
        Qianlizhuihun = 6,
        Juese = 7,
        Shaluxin = 39
    }
}

public class SkillList
{
    private int selected;

    public int Selected
    {

        get
        {
            return this.selected;
        }

        set
        {
            this.selected = value;
        }
    }

    /// <summary>
    /// Holds one string per group and starts empty, so a config array must be assigned before any
    /// group is read or written.
    /// </summary>
    private String[] skillConfig = new String[0];
    private int[] extSkill = new int[0];

    private List<Skill> vaildSkills = new List<Skill>();

    public List<Skill> VaildSkills
    {
        get { return vaildSkills; }
        set { vaildSkills = value; }
    }

    public String[] SkillConfig
    {
        get { return skillConfig; }
        set { skillConfig = value; }
    }

    public int[] ExtSkill
    {
        get { return extSkill; }
        set { extSkill = value; }
    }

    public int[] GetZhuDongSkill()
    {
        return GetSkillsByGroup(Selected);
    }

    public void SetZhuDongSkill(int[] skill)
    {
        skillConfig[Selected] = StringUtils.ArrayToString(skill);
    }

    public void SetSkillsByGroup(int[] cfg, int group)
    {
        SkillConfig[group] = StringUtils.ArrayToString(cfg);
    }

    public int[] GetSkillsByGroup(int group)
    {
        String skillConfig = SkillConfig[group];
        return StringUtils.StringToIntArray(skillConfig);
    }

    public void Reset(int level, int vip, int school)
    {
        List<Skill> ss = SkillDao.GetAllSkills();
        vaildSkills.Clear();
        foreach (Skill sn in ss)
        {
            // Skills whose school is 0 or below are shared by every school.
            if (sn.school != school && sn.school > 0) continue;
            // Condition 1 unlocks a skill by level and condition 3 by vip.
            if (level >= sn.lv && sn.condition == 1)
                vaildSkills.Add(sn);
            if (sn.condition == 3 && vip >= sn.vip)
                vaildSkills.Add(sn);
        }
        // Extra skill ids are added with no duplicate check; ids that SkillDao cannot find are
        // skipped.
        foreach (int i in extSkill)
        {
            Skill sk = SkillDao.GetSkill(i);
            if (sk != null)
                vaildSkills.Add(sk);
        }
        // Works on Swordman.Instance.Skills rather than on this list. In each of three groups, a
        // -1 slot becomes 0 once level reaches that slot's SkillOpenLevel; for example, a
        // threshold of 15 opens the slot at level 20. Each group needs at least five entries.
        for (int i = 0; i < 3; i++)
        {
            int[] cfg = Swordman.Instance.Skills.GetSkillsByGroup(i);
            for (int j = 0; j < 5; j++)
            {
                if (cfg[j] == -1 && level >= GameUtils.getInstance().SkillOpenLevel[j])
                {
                    cfg[j] = 0;
                }
            }
            Swordman.Instance.Skills.SetSkillsByGroup(cfg, i);
        }
    }
}
