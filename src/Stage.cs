/*
 * Holds one stage's settings and turns them into an enemy roster and gear drops. GetEnemy draws
 * quantity enemies from the enemy templates uniformly at random, and the same template can be
 * drawn more than once. All three LootGear overloads can end in the parameterless one. That
 * overload picks a slot with GetLoot and looks up the gear for that slot's dropType through
 * GearDao; a dropType of zero or below gives no gear.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

public class Stage {
    
    public int mode;
    public int cid;
    public int targetID;
    public string icon;
    public string name;
    public string comment;
    public int lv;
    public int quantity;
    public int exp;
    public int gold;
    public int energy;
    public int classDrop1;
    public int classDropNumber1;
    public int classDrop2;
    public int classDropNumber2;
    public List<StageEnemy> enemy = new List<StageEnemy>();
    public List<StageMeet> meet = new List<StageMeet>();
    public int[] dropType;
    public int[] dropRate;
    public int[] avator;
    public int[] item;
    public int enemy2;
    
    public static List<Character> GetEnemy(Stage stage) {
        List<Character> enemy = new List<Character>();
        int total = stage.quantity;
        List<StageEnemy> stageEnemyTemplate = stage.enemy;

        for (int i = 0; i < total; i++) {
            // The int Range excludes its upper bound, so idx is always a valid index into a
            // non-empty list.
            int idx = UnityEngine.Random.Range(0, stageEnemyTemplate.Count);
            
            StageEnemy stageEnemy = stageEnemyTemplate[idx];
            enemy.Add(stageEnemy.ToCharacter());
        }

        return enemy;
    }
    
    public Gear LootGear(float chance) {
        // chance is the chance of rolling loot, from 0 to 1; above 1 always rolls.
        if (UnityEngine.Random.Range(0f, 1f) > chance) {
            return null;
        }
        
        return LootGear();
    }
    
    public Gear LootGear(int att) {
        // A positive att that is an exact multiple of classDrop1 gives the fixed classDropNumber1
        // gear instead of a weighted roll. With classDrop1 at zero and att positive, the modulo
        // throws DivideByZeroException.
        if(att > 0 && att % classDrop1 == 0) {
            GearTemplate template = GearDao.GetGearTemplateByID(classDropNumber1);
            if (template == null) {
                return null;
            }
            
            return template.ToGear();
        }

        return LootGear();
    }
    
    public Gear LootGear() {
        int idx = GetLoot();
        if (dropType[idx] > 0) {
            GearTemplate template = GearDao.GetGearTemplateByID(dropType[idx]);
            if (template == null) {
                return null;
            }
            return template.ToGear();
        }
        return null;
    }


    private int GetLoot() {
        int[] weights = new int[dropRate.Length];
        // Only slot 0 keeps its raw rate; the config value a4 scales every later slot as a
        // percentage.
        weights[0] = dropRate[0];
        int total = 0;
        total += weights[0];
        int valueLuck = ConfigDao.getIntValue("a4");
        
        for (int i = 1; i < dropRate.Length; i++) {
            weights[i] = dropRate[i] * valueLuck / 100;
            total += weights[i];
        }

        int rd = UnityEngine.Random.Range(0, total);
        int idx = 0;
        // For example, dropRate {50,30,20} with a4 = 200 gives weights {50,60,40} and a total of
        // 150. Then rd = 70 goes to 20, then to -40, and the loop stops at idx 1. An rd of 0
        // through 50 stays at idx 0.
        while (rd > 0 && idx < weights.Length) {
            rd -= weights[idx];
            if (rd > 0) {
                idx++;
            }
        }

        return idx;
    }
}
