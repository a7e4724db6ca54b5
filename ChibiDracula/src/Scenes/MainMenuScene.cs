/*
 * Builds the main menu backdrop from layers added in this order: a background image, drifting
 * clouds, bat particles, fairy dust particles and a foreground image.
 */
using Quasar.Scenes;
using Quasar.Meshes;
using Quasar.Textures;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Behaviors;
using Quasar.Particles;

namespace ChibiDracula.Scenes
{
    internal class MainMenuScene : Scene2D
    {
        public MainMenuScene()
        {
            // Background map
            Sized2DRectangleMesh mapMesh = new Sized2DRectangleMesh(new Vector2(1280, 960), TextureManager.Textures["GUI/MainMenuBG"]);
            Add(new RenderItem(mapMesh));

            // Moving clouds
            var cloudTexture = TextureManager.Textures["WorldMaps/Clouds"];
            // The cloud quad takes the cloud texture's own pixel size.
            mapMesh = new Sized2DRectangleMesh(new Vector2(cloudTexture.Width, cloudTexture.Height), cloudTexture);
            var clouds = new RenderItem(mapMesh);
            // The float's base height is 520 minus 35% of the cloud texture height; for a height
            // of 400 that is 380.
            clouds.addBehavior(new FloatBehavior(new Vector3(0, 520 - (cloudTexture.Height * 0.35f), 0), new Vector3(100, 0, 0), 60));
            Add(clouds);

            // Bats
            var particles = ParticleSystem.Load("MainMenuBats");
            // The bat particle system is placed at (-361, 179).
            particles.Transform.Translation = new Vector3(-361, 179, 0);
            Add(particles);

            // Fairy Dust
            var dust = ParticleSystem.Load("FairyDust");
            Add(dust);

            // Foreground map
            mapMesh = new Sized2DRectangleMesh(new Vector2(1280, 960), TextureManager.Textures["GUI/MainMenuFG"]);
            Add(new RenderItem(mapMesh));
        }
    }
}
