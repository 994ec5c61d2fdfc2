/*
 * Covers the storage and scene plumbing that the other tests rely on: SaveDataManager round trips,
 * loading the first scene through Host.Boot, and KcSaveLoadUtil's keyed save files. The
 * KcSaveLoadUtil test edits the written bytes directly. It treats the file as a first byte giving
 * the hash length, then the hash, then the serialized payload, and its later cases only make sense
 * under that layout.
 */
using System.IO;
using Obsadex;
using SaveData;
using UnityEngine;
using Xunit;

public class BuildTests
{
    [Fact]
    public void SaveDataManagerWritesAndReadsBackUserData()
    {
        using (new World())
        {
            UserData data = new UserData { code = "C1", api_code = "A1" };
            data.obtained_extra_bonus_ids = new System.Collections.Generic.List<int> { 3 };
            bool saved = false;
            SaveDataManager.save(data, "user_data", () => saved = true, () => { });
            // save runs its success callback before it returns, so saved is already true here
            // without running any frames.
            Assert.True(saved);

            UserData read = null;
            SaveDataManager.load<UserData>("user_data", obj => read = (UserData)obj, () => { });
            Assert.Equal("C1", read.code);
            // The int list survives the round trip along with the plain string fields.
            Assert.Equal(new[] { 3 }, read.obtained_extra_bonus_ids);
            // As in the engine, a nested serializable object is never null after loading.
            Assert.NotNull(read.last_obtained_bonus);
        }
    }

    [Fact]
    public void SceneLoadedByNameRunsItsControllerAwakeAndStart()
    {
        using (new World())
        {
            Host.Boot(null);
            // After one frame the active scene is Splash. A second frame is needed before the
            // controller's log line appears and its canvas is set.
            Runtime.Frame();
            Assert.Equal("Splash", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Runtime.Frame();
            Assert.True(World.Logged("デバイストークン再取得"));
            Assert.NotNull(SceneController.create().canvas);
        }
    }

    [Fact]
    public void KcSaveLoadUtilRoundTripsAndRefusesATamperedFile()
    {
        using (World world = new World())
        {
            string dir = Application.persistentDataPath + "/";
            byte[] key = { 1, 2, 3 };
            Assert.True(KcSaveLoadUtil.stfSave(dir, "kc.bin", new int[] { 7, 8, 9 }, key));
            int[] back = null;
            Assert.True(KcSaveLoadUtil.stfLoad(ref back, dir, "kc.bin", key));
            Assert.Equal(new[] { 7, 8, 9 }, back);

            byte[] bytes = File.ReadAllBytes(dir + "kc.bin");
            // Flipping the last byte corrupts the payload, so the load is refused. The next line
            // shows that a different key is refused as well.
            bytes[bytes.Length - 1] ^= 0xFF;
            File.WriteAllBytes(dir + "kc.bin", bytes);
            Assert.False(KcSaveLoadUtil.stfLoad(ref back, dir, "kc.bin", key));
            Assert.False(KcSaveLoadUtil.stfLoad(ref back, dir, "kc.bin", new byte[] { 9 }));

            // A stored hash length of 0 leaves nothing to compare; an empty or cut file is no save.
            bytes[bytes.Length - 1] ^= 0xFF;
            // The flip is undone first. If bytes[0] is n, the new file is n bytes shorter: its
            // byte 0 stays zero as the new hash length, and the payload that began at 1 + n is
            // copied to offset 1.
            byte[] noHash = new byte[bytes.Length - bytes[0]];
            System.Buffer.BlockCopy(bytes, 1 + bytes[0], noHash, 1, noHash.Length - 1);
            File.WriteAllBytes(dir + "kc.bin", noHash);
            Assert.False(KcSaveLoadUtil.stfLoad(ref back, dir, "kc.bin", key));
            File.WriteAllBytes(dir + "kc.bin", new byte[0]);
            Assert.False(KcSaveLoadUtil.stfLoad(ref back, dir, "kc.bin", key));
            // A first byte of 16 claims a 16-byte hash, which the two bytes that follow cannot
            // hold.
            File.WriteAllBytes(dir + "kc.bin", new byte[] { 16, 1, 2 });
            Assert.False(KcSaveLoadUtil.stfLoad(ref back, dir, "kc.bin", key));

            // The bytes may only build the type asked for.
            Assert.True(KcSaveLoadUtil.stfSave(dir, "list.bin", new System.Collections.Generic.List<int> { 4, 5 }, key));
            System.Collections.Generic.List<int> list = null;
            Assert.True(KcSaveLoadUtil.stfLoad(ref list, dir, "list.bin", key));
            Assert.Equal(new[] { 4, 5 }, list);
            // A file saved from List<int> and loaded into an int[] throws SerializationException
            // rather than returning false.
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => KcSaveLoadUtil.stfLoad(ref back, dir, "list.bin", key));
        }
    }
}
