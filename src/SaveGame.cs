/*
 * Stores and restores a game snapshot in Unity's PlayerPrefs, with two slots chosen by the mode
 * number. GameSave marks the slot with a flag key, writes the player's transform and stats, the
 * clock from GameManager and the NPC positions and sleep states, then flushes PlayerPrefs.
 * GameLoad reads the same keys back into the live objects only when that flag is 1. DeleteGameSave
 * clears the flag and HasGameSave tests it, so the flag alone decides whether a slot counts as
 * existing. Mode 1 and mode 2 write different sets of fields, and each set is read back by the
 * matching branch of GameLoad.
 */
using UnityEngine;

public static class SaveGame
{
    /// <summary>
    /// Prefix of every key, followed by the mode. For slot 1 the flag key is "_Save_1" and the
    /// player's x position is "_Save_1PlayerAxisX", so the two slots never share a key. Changing
    /// this string makes all earlier saves unreachable.
    /// </summary>
    private static string saveName = "_Save_";
    //保存游戏
    public static void GameSave(int mode) {
        // The flag is written first, even for a mode that is neither 1 nor 2. Such a mode gets a
        // flag of 1 but no data, and GameLoad for it matches no branch and changes nothing.
        PlayerPrefs.SetInt(saveName + mode, 1);//mode是数字,需要转换成字符串才能和saveNamename拼接起来
        if (mode == 1)
        {
            //玩家
            PlayerManager player = PlayerManager.instance;
            // The singletons are used directly, so PlayerManager.instance must exist when saving,
            // and so must GameManager.instance with its man, woman and girl objects. Position,
            // rotation and scale are copied into locals before being split into floats.
            Vector3 position = player.transform.position;
            Quaternion rotate = player.transform.rotation;
            Vector3 scale = player.transform.localScale;
            PlayerPrefs.SetFloat(saveName + mode + "PlayerAxisX", position.x);
            PlayerPrefs.SetFloat(saveName + mode + "PlayerAxisY", position.y);
            PlayerPrefs.SetFloat(saveName + mode + "PlayerAxisZ", position.z);
            // The rotation is stored as its four raw quaternion components rather than as Euler
            // angles. GameLoad rebuilds it with the Quaternion constructor in the same x, y, z, w
            // order.
            PlayerPrefs.SetFloat(saveName + mode + "PlayerRotateX", rotate.x);
            PlayerPrefs.SetFloat(saveName + mode + "PlayerRotateY", rotate.y);
            PlayerPrefs.SetFloat(saveName + mode + "PlayerRotateZ", rotate.z);
            PlayerPrefs.SetFloat(saveName + mode + "PlayerRotateW", rotate.w);
            PlayerPrefs.SetFloat(saveName + mode + "PlayerScaleX", scale.x);
            PlayerPrefs.SetFloat(saveName + mode + "PlayerScaleY", scale.y);
            PlayerPrefs.SetFloat(saveName + mode + "PlayerScaleZ", scale.z);
            PlayerPrefs.SetInt(saveName + mode + "PlayerMaxHp", player.maxHp);
            PlayerPrefs.SetInt(saveName + mode + "PlayerHp", player.hp);
            PlayerPrefs.SetInt(saveName + mode + "PlayerAttack", player.attack);
            // bodySize is saved in this slot only. Mode 2 stores forward speed, smoking time,
            // level and smoking counts in its place.
            PlayerPrefs.SetFloat(saveName + mode + "PlayerBodySize", player.bodySize);
            //时间
            PlayerPrefs.SetInt(saveName + mode + "Day", GameManager.instance.day);
            // Day and hour are ints, but the minute is written with SetFloat, so it must be read
            // back with GetFloat under the same key.
            PlayerPrefs.SetInt(saveName + mode + "Hour", GameManager.instance.hour);
            PlayerPrefs.SetFloat(saveName + mode + "Minute", GameManager.instance.minute);
            //NPC
            Man man = GameManager.instance.man.GetComponent<Man>();
            Woman woman = GameManager.instance.woman.GetComponent<Woman>();
            Girl girl = GameManager.instance.girl.GetComponent<Girl>();
            Vector3 manV3 = man.transform.position;
            Vector3 womanV3 = woman.transform.position;
            Vector3 girlV3 = girl.transform.position;
            PlayerPrefs.SetFloat(saveName + mode + "ManAxisX", manV3.x);
            PlayerPrefs.SetFloat(saveName + mode + "ManAxisY", manV3.y);
            PlayerPrefs.SetFloat(saveName + mode + "ManAxisZ", manV3.z);
            PlayerPrefs.SetFloat(saveName + mode + "WomanAxisX", womanV3.x);
            PlayerPrefs.SetFloat(saveName + mode + "WomanAxisY", womanV3.y);
            PlayerPrefs.SetFloat(saveName + mode + "WomanAxisZ", womanV3.z);
            PlayerPrefs.SetFloat(saveName + mode + "GirlAxisX", girlV3.x);
            PlayerPrefs.SetFloat(saveName + mode + "GirlAxisY", girlV3.y);
            PlayerPrefs.SetFloat(saveName + mode + "GirlAxisZ", girlV3.z);
            // PlayerPrefs has no bool type, so each NPC's sleep state is stored as 1 for true and
            // 0 for false. GameLoad compares the stored value against 1.
            PlayerPrefs.SetInt(saveName + mode + "ManSleep", man.human.sleep == true ? 1 : 0);
            PlayerPrefs.SetInt(saveName + mode + "WomanSleep", woman.human.sleep == true ? 1 : 0);
            PlayerPrefs.SetInt(saveName + mode + "GirlSleep", girl.human.sleep == true ? 1 : 0);
            // NPC hit points are read from the Man, Woman and Girl components themselves, not from
            // their human objects.
            PlayerPrefs.SetInt(saveName + mode + "ManHp", man.hp);
            PlayerPrefs.SetInt(saveName + mode + "WomanHp", woman.hp);
            PlayerPrefs.SetInt(saveName + mode + "GirlHp", girl.hp);
        }
        else if (mode == 2)
        {
            //玩家
            PlayerManager player = PlayerManager.instance;
            // Same player block and key suffixes as mode 1. The mode digit in the prefix keeps the
            // slots apart, for example "_Save_2PlayerHp" versus "_Save_1PlayerHp".
            Vector3 position = player.transform.position;
            Quaternion rotate = player.transform.rotation;
            Vector3 scale = player.transform.localScale;
            PlayerPrefs.SetFloat(saveName + mode + "PlayerAxisX", position.x);
            PlayerPrefs.SetFloat(saveName + mode + "PlayerAxisY", position.y);
            PlayerPrefs.SetFloat(saveName + mode + "PlayerAxisZ", position.z);
            PlayerPrefs.SetFloat(saveName + mode + "PlayerRotateX", rotate.x);
            PlayerPrefs.SetFloat(saveName + mode + "PlayerRotateY", rotate.y);
            PlayerPrefs.SetFloat(saveName + mode + "PlayerRotateZ", rotate.z);
            PlayerPrefs.SetFloat(saveName + mode + "PlayerRotateW", rotate.w);
            PlayerPrefs.SetFloat(saveName + mode + "PlayerScaleX", scale.x);
            PlayerPrefs.SetFloat(saveName + mode + "PlayerScaleY", scale.y);
            PlayerPrefs.SetFloat(saveName + mode + "PlayerScaleZ", scale.z);
            PlayerPrefs.SetInt(saveName + mode + "PlayerMaxHp", player.maxHp);
            PlayerPrefs.SetInt(saveName + mode + "PlayerHp", player.hp);
            PlayerPrefs.SetInt(saveName + mode + "PlayerAttack", player.attack);
            // Forward speed comes from PlayerController.instance, a separate singleton from
            // PlayerManager, which must also exist when this slot is saved.
            PlayerPrefs.SetFloat(saveName + mode + "PlayerForwardSpeed", PlayerController.instance.forwardSpeed);
            PlayerPrefs.SetFloat(saveName + mode + "PlayerSmokingTime", player.smokingTime);
            // The level is stored as a plain int. On load it is passed to ChangeFBX rather than
            // assigned back to player.level.
            PlayerPrefs.SetInt(saveName + mode + "PlayerLevel", player.level);
            PlayerPrefs.SetInt(saveName + mode + "PlayerSmokingGirl", player.smokingGirlCount);
            PlayerPrefs.SetInt(saveName + mode + "PlayerSmokingMan", player.smokingManCount);
            PlayerPrefs.SetInt(saveName + mode + "PlayerSmokingWoman", player.smokingWomanCount);
            PlayerPrefs.SetInt(saveName + mode + "PlayerSmokingExpert", player.smokingExpertCount);
            //时间
            PlayerPrefs.SetInt(saveName + mode + "Day", GameManager.instance.day);
            PlayerPrefs.SetInt(saveName + mode + "Hour", GameManager.instance.hour);
            PlayerPrefs.SetFloat(saveName + mode + "Minute", GameManager.instance.minute);
            Man man = GameManager.instance.man.GetComponent<Man>();
            Woman woman = GameManager.instance.woman.GetComponent<Woman>();
            Girl girl = GameManager.instance.girl.GetComponent<Girl>();
            // This slot also needs GameManager.instance.expert to carry an Expert component. Its
            // position is saved under the Expert keys.
            Expert expert = GameManager.instance.expert.GetComponent<Expert>();
            Vector3 manV3 = man.transform.position;
            Vector3 womanV3 = woman.transform.position;
            Vector3 girlV3 = girl.transform.position;
            Vector3 expertV3 = expert.transform.position;
            PlayerPrefs.SetFloat(saveName + mode + "ManAxisX", manV3.x);
            PlayerPrefs.SetFloat(saveName + mode + "ManAxisY", manV3.y);
            PlayerPrefs.SetFloat(saveName + mode + "ManAxisZ", manV3.z);
            PlayerPrefs.SetFloat(saveName + mode + "WomanAxisX", womanV3.x);
            PlayerPrefs.SetFloat(saveName + mode + "WomanAxisY", womanV3.y);
            PlayerPrefs.SetFloat(saveName + mode + "WomanAxisZ", womanV3.z);
            PlayerPrefs.SetFloat(saveName + mode + "GirlAxisX", girlV3.x);
            PlayerPrefs.SetFloat(saveName + mode + "GirlAxisY", girlV3.y);
            PlayerPrefs.SetFloat(saveName + mode + "GirlAxisZ", girlV3.z);
            PlayerPrefs.SetFloat(saveName + mode + "ExpertAxisX", expertV3.x);
            PlayerPrefs.SetFloat(saveName + mode + "ExpertAxisY", expertV3.y);
            PlayerPrefs.SetFloat(saveName + mode + "ExpertAxisZ", expertV3.z);
            PlayerPrefs.SetInt(saveName + mode + "ManSleep", man.human.sleep == true ? 1 : 0);
            PlayerPrefs.SetInt(saveName + mode + "WomanSleep", woman.human.sleep == true ? 1 : 0);
            PlayerPrefs.SetInt(saveName + mode + "GirlSleep", girl.human.sleep == true ? 1 : 0);
        }
        // Flushes the flag and the writes from either branch to disk right away, instead of
        // leaving them in memory until Unity writes PlayerPrefs on its own.
        PlayerPrefs.Save();
    }
    //读取游戏
    public static void GameLoad(int mode)
    {
        // The default of 0 makes a slot that was never saved read as absent. A slot cleared by
        // DeleteGameSave fails the same test, so the else branch runs and no object is touched.
        if (PlayerPrefs.GetInt(saveName + mode,0) == 1)
        {
            if (mode == 1)
            {
                //玩家
                PlayerManager player = PlayerManager.instance;
                // Each Get call here has no default, so a key missing from the slot yields 0. The
                // keys are built by the same concatenation as in GameSave, and renaming a suffix
                // on only one side breaks the pairing.
                player.transform.position = new Vector3(PlayerPrefs.GetFloat(saveName + mode + "PlayerAxisX"), PlayerPrefs.GetFloat(saveName + mode + "PlayerAxisY"), PlayerPrefs.GetFloat(saveName + mode + "PlayerAxisZ"));
                player.transform.rotation = new Quaternion(PlayerPrefs.GetFloat(saveName + mode + "PlayerRotateX"), PlayerPrefs.GetFloat(saveName + mode + "PlayerRotateY"), PlayerPrefs.GetFloat(saveName + mode + "PlayerRotateZ"), PlayerPrefs.GetFloat(saveName + mode + "PlayerRotateW"));
                player.transform.localScale = new Vector3(PlayerPrefs.GetFloat(saveName + mode + "PlayerScaleX"), PlayerPrefs.GetFloat(saveName + mode + "PlayerScaleY"), PlayerPrefs.GetFloat(saveName + mode + "PlayerScaleZ"));
                player.maxHp = PlayerPrefs.GetInt(saveName + mode + "PlayerMaxHp");
                player.hp = PlayerPrefs.GetInt(saveName + mode + "PlayerHp");
                player.attack = PlayerPrefs.GetInt(saveName + mode + "PlayerAttack");
                player.bodySize = PlayerPrefs.GetFloat(saveName + mode + "PlayerBodySize");
                //时间
                GameManager.instance.day = PlayerPrefs.GetInt(saveName + mode + "Day");
                GameManager.instance.hour = PlayerPrefs.GetInt(saveName + mode + "Hour");
                // The clock is restored by assigning GameManager's fields directly, before any NPC
                // is moved.
                GameManager.instance.minute = PlayerPrefs.GetFloat(saveName + mode + "Minute");
                //NPC
                Man man = GameManager.instance.man.GetComponent<Man>();
                Woman woman = GameManager.instance.woman.GetComponent<Woman>();
                Girl girl = GameManager.instance.girl.GetComponent<Girl>();
                man.transform.position = new Vector3(PlayerPrefs.GetFloat(saveName + mode + "ManAxisX"), PlayerPrefs.GetFloat(saveName + mode + "ManAxisY"), PlayerPrefs.GetFloat(saveName + mode + "ManAxisZ"));
                woman.transform.position = new Vector3(PlayerPrefs.GetFloat(saveName + mode + "WomanAxisX"), PlayerPrefs.GetFloat(saveName + mode + "WomanAxisY"), PlayerPrefs.GetFloat(saveName + mode + "WomanAxisZ"));
                girl.transform.position = new Vector3(PlayerPrefs.GetFloat(saveName + mode + "GirlAxisX"), PlayerPrefs.GetFloat(saveName + mode + "GirlAxisY"), PlayerPrefs.GetFloat(saveName + mode + "GirlAxisZ"));
                // A stored 1 switches the NPC to its sleep model through ChangeToSleepFBX. A
                // stored 0 leads to no call at all.
                if (PlayerPrefs.GetInt(saveName + mode + "ManSleep") == 1)
                {
                    man.human.ChangeToSleepFBX();
                }
                if (PlayerPrefs.GetInt(saveName + mode + "WomanSleep") == 1)
                {
                    woman.human.ChangeToSleepFBX();
                }
                if (PlayerPrefs.GetInt(saveName + mode + "GirlSleep") == 1)
                {
                    girl.human.ChangeToSleepFBX();
                }
                // NPC hit points are restored last in this slot, after the sleep model changes.
                man.hp = PlayerPrefs.GetInt(saveName + mode + "ManHp");
                woman.hp = PlayerPrefs.GetInt(saveName + mode + "WomanHp");
                girl.hp = PlayerPrefs.GetInt(saveName + mode + "GirlHp");
            }
            else if (mode == 2)
            {
                //玩家
                PlayerManager player = PlayerManager.instance;
                // Position and rotation are rebuilt from the mode 2 keys in the same way as in
                // mode 1.
                player.transform.position = new Vector3(PlayerPrefs.GetFloat(saveName + mode + "PlayerAxisX"), PlayerPrefs.GetFloat(saveName + mode + "PlayerAxisY"), PlayerPrefs.GetFloat(saveName + mode + "PlayerAxisZ"));
                player.transform.rotation = new Quaternion(PlayerPrefs.GetFloat(saveName + mode + "PlayerRotateX"), PlayerPrefs.GetFloat(saveName + mode + "PlayerRotateY"), PlayerPrefs.GetFloat(saveName + mode + "PlayerRotateZ"), PlayerPrefs.GetFloat(saveName + mode + "PlayerRotateW"));
                player.maxHp = PlayerPrefs.GetInt(saveName + mode + "PlayerMaxHp");
                player.hp = PlayerPrefs.GetInt(saveName + mode + "PlayerHp");
                player.attack = PlayerPrefs.GetInt(saveName + mode + "PlayerAttack");
                // Forward speed is written back to PlayerController.instance, the same object it
                // was read from in GameSave.
                PlayerController.instance.forwardSpeed = PlayerPrefs.GetFloat(saveName + mode + "PlayerForwardSpeed");
                player.smokingTime = PlayerPrefs.GetFloat(saveName + mode + "PlayerSmokingTime");
                // The saved level is handed to ChangeFBX instead of being assigned to a field.
                player.ChangeFBX(PlayerPrefs.GetInt(saveName + mode + "PlayerLevel"));
                player.smokingGirlCount = PlayerPrefs.GetInt(saveName + mode + "PlayerSmokingGirl");
                player.smokingManCount = PlayerPrefs.GetInt(saveName + mode + "PlayerSmokingMan");
                player.smokingWomanCount = PlayerPrefs.GetInt(saveName + mode + "PlayerSmokingWoman");
                player.smokingExpertCount = PlayerPrefs.GetInt(saveName + mode + "PlayerSmokingExpert");
                //时间
                GameManager.instance.day = PlayerPrefs.GetInt(saveName + mode + "Day");
                GameManager.instance.hour = PlayerPrefs.GetInt(saveName + mode + "Hour");
                GameManager.instance.minute = PlayerPrefs.GetFloat(saveName + mode + "Minute");
                Man man = GameManager.instance.man.GetComponent<Man>();
                Woman woman = GameManager.instance.woman.GetComponent<Woman>();
                Girl girl = GameManager.instance.girl.GetComponent<Girl>();
                // The Expert is fetched and moved in this slot only. Mode 1 saves and loads just
                // the three other NPCs.
                Expert expert = GameManager.instance.expert.GetComponent<Expert>();
                man.transform.position = new Vector3(PlayerPrefs.GetFloat(saveName + mode + "ManAxisX"), PlayerPrefs.GetFloat(saveName + mode + "ManAxisY"), PlayerPrefs.GetFloat(saveName + mode + "ManAxisZ"));
                woman.transform.position = new Vector3(PlayerPrefs.GetFloat(saveName + mode + "WomanAxisX"), PlayerPrefs.GetFloat(saveName + mode + "WomanAxisY"), PlayerPrefs.GetFloat(saveName + mode + "WomanAxisZ"));
                girl.transform.position = new Vector3(PlayerPrefs.GetFloat(saveName + mode + "GirlAxisX"), PlayerPrefs.GetFloat(saveName + mode + "GirlAxisY"), PlayerPrefs.GetFloat(saveName + mode + "GirlAxisZ"));
                expert.transform.position = new Vector3(PlayerPrefs.GetFloat(saveName + mode + "ExpertAxisX"), PlayerPrefs.GetFloat(saveName + mode + "ExpertAxisY"), PlayerPrefs.GetFloat(saveName + mode + "ExpertAxisZ"));
                if (PlayerPrefs.GetInt(saveName + mode + "ManSleep") == 1)
                {
                    man.human.ChangeToSleepFBX();
                }
                if (PlayerPrefs.GetInt(saveName + mode + "WomanSleep") == 1)
                {
                    woman.human.ChangeToSleepFBX();
                }
                if (PlayerPrefs.GetInt(saveName + mode + "GirlSleep") == 1)
                {
                    girl.human.ChangeToSleepFBX();
                }
            }
        }
        else
        {
            // Reached when the flag is 0 or missing. Nothing is loaded and the scene keeps its
            // current state.
            Debug.Log("不存在该存档");
        }
    }
    //删除存档
    public static void DeleteGameSave(int mode)
    {
        // Only the flag is reset to 0. The data keys stay in PlayerPrefs, but HasGameSave and
        // GameLoad both treat the slot as absent until the next GameSave sets the flag to 1 again.
        PlayerPrefs.SetInt(saveName + mode, 0);
    }
    //判断并返回是否之前保存过该存档
    public static bool HasGameSave(int mode)
    {
        // Same test as in GameLoad. A flag of exactly 1 means a save exists; 0, a missing key or
        // any other stored value returns false.
        if(PlayerPrefs.GetInt(saveName + mode, 0) == 1)
        {
            return true;
        }
        return false;
    }
}
