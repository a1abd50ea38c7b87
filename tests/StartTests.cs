using UnityEngine;
using Xunit;

namespace Cubiq.Tests {
    public class StartTests {
        [Fact]
        public void SplashShowsLogoThenMenuWithMusicAndTheme() {
            var player = new Player();
            string splash = player.Do("wait 2", "show");
            Assert.Contains("logo: Prisavia", splash);
            Assert.DoesNotContain("Shop: Shop", splash);

            string menu = player.Do("wait 40", "show");
            Assert.DoesNotContain("logo:", menu);
            Assert.Contains("Shop: Shop", menu);
            Assert.True(mainScript.instance.menu_AS.isPlaying);
            Assert.Equal(mainScript.instance.songs[0], mainScript.instance.menu_AS.clip);
            Assert.NotNull(Object.FindObjectsOfType<splashIntro>()[0].dynamicBG);
        }
    }
}
