// A stand-in for MonoGame's effect compiler (mgfxc), which cannot run on Linux here: it needs Wine
// and Windows' shader compiler. It turns the game's small effect sources (Content/Effects/*.effect)
// into .xnb files in MonoGame's OpenGL effect format (MGFX version 10), which ContentManager loads
// as an Effect.
//
// Source format, one file per effect:
//   @float NAME      a float parameter (in the constant buffer ps_uniforms_vec4; NAME reads it)
//   @texture NAME    a Texture2D parameter, sampled in GLSL as ps_s1 (the next one as ps_s2)
//   @pass NAME       starts a pass, whose GLSL pixel shader follows up to the next @pass
// Lines before the first @pass are GLSL shared by every pass. The declarations each shader needs
// (varyings vFrontColor and vTexCoord0, the sprite's texture ps_s0, the parameters) are added here.
//
// Usage: EffectCompiler OUTPUT_FOLDER SOURCE...   writes OUTPUT_FOLDER/<source name>.xnb

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DarkHeartDungeon.EffectCompiler
{
    /// <summary>
    /// One effect read from its source: parameters in order, shared GLSL, and named passes.
    /// </summary>
    public class EffectSource
    {
        public string Name;
        public List<string> Parameters = new List<string>();
        public List<bool> IsTexture = new List<bool>();
        public StringBuilder Shared = new StringBuilder();
        public List<string> PassNames = new List<string>();
        public List<StringBuilder> PassCode = new List<StringBuilder>();

        /// <summary>
        /// Reads a source file; throws with the file and line on a directive it does not know.
        /// </summary>
        public static EffectSource Read(string path)
        {
            EffectSource effect = new EffectSource();
            effect.Name = Path.GetFileNameWithoutExtension(path);
            string[] lines = File.ReadAllLines(path);
            for (int i = 0; i < lines.Length; i++)
            {
                string[] words = lines[i].Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 2 && (words[0] == "@float" || words[0] == "@texture"))
                {
                    effect.Parameters.Add(words[1]);
                    effect.IsTexture.Add(words[0] == "@texture");
                }
                else if (words.Length == 2 && words[0] == "@pass")
                {
                    effect.PassNames.Add(words[1]);
                    effect.PassCode.Add(new StringBuilder());
                }
                else if (words.Length > 0 && words[0].StartsWith("@"))
                {
                    throw new InvalidDataException(path + "(" + (i + 1) + "): unknown line: " + lines[i]);
                }
                else if (effect.PassCode.Count == 0)
                {
                    effect.Shared.AppendLine(lines[i]);
                }
                else
                {
                    effect.PassCode[effect.PassCode.Count - 1].AppendLine(lines[i]);
                }
            }
            if (effect.PassNames.Count == 0)
            {
                throw new InvalidDataException(path + ": no @pass");
            }
            return effect;
        }

        /// <summary>
        /// The indices of the texture parameters (in sampler-slot order from slot 1) or of the
        /// float parameters (in constant-buffer order).
        /// </summary>
        public List<int> Indices(bool textures)
        {
            List<int> indices = new List<int>();
            for (int i = 0; i < Parameters.Count; i++)
            {
                if (IsTexture[i] == textures)
                {
                    indices.Add(i);
                }
            }
            return indices;
        }

        /// <summary>
        /// The complete GLSL of a pass: declarations that link with SpriteBatch's vertex shader,
        /// one #define per parameter, the shared code and the pass's own code.
        /// </summary>
        public string Glsl(int pass)
        {
            StringBuilder glsl = new StringBuilder();
            glsl.Append("#ifdef GL_ES\nprecision mediump float;\nprecision mediump int;\n#endif\n");
            glsl.Append("varying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\nuniform sampler2D ps_s0;\n");
            List<int> floats = Indices(false);
            if (floats.Count > 0)
            {
                glsl.Append("uniform vec4 ps_uniforms_vec4[" + floats.Count + "];\n");
            }
            for (int i = 0; i < floats.Count; i++)
            {
                glsl.Append("#define " + Parameters[floats[i]] + " ps_uniforms_vec4[" + i + "].x\n");
            }
            List<int> textures = Indices(true);
            for (int i = 0; i < textures.Count; i++)
            {
                glsl.Append("uniform sampler2D ps_s" + (i + 1) + ";\n");
            }
            glsl.Append(Shared);
            glsl.Append(PassCode[pass]);
            return glsl.ToString();
        }
    }

    /// <summary>
    /// Writes an effect as MGFX version 10 for OpenGL inside an .xnb file (layout as MonoGame's
    /// Effect and Shader readers read it).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: EffectCompiler OUTPUT_FOLDER SOURCE...");
                return 1;
            }
            try
            {
                Directory.CreateDirectory(args[0]);
                for (int i = 1; i < args.Length; i++)
                {
                    EffectSource effect = EffectSource.Read(args[i]);
                    File.WriteAllBytes(Path.Combine(args[0], effect.Name + ".xnb"), Xnb(Mgfx(effect)));
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("EffectCompiler: error: " + e.Message);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// The MGFX blob: header, constant buffer, pixel shaders, parameters, one technique, tail.
        /// </summary>
        static byte[] Mgfx(EffectSource effect)
        {
            List<int> floats = effect.Indices(false);
            List<int> textures = effect.Indices(true);
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);

            // Header. GraphicsDevice caches effects by this key, so it must differ between effects.
            writer.Write(Encoding.ASCII.GetBytes("MGFX"));
            writer.Write((byte)10);
            writer.Write((byte)0);
            writer.Write(Key(effect));

            // The float parameters, each in the .x of its own vec4.
            writer.Write(floats.Count > 0 ? 1 : 0);
            if (floats.Count > 0)
            {
                writer.Write("ps_uniforms_vec4");
                writer.Write((short)(16 * floats.Count));
                writer.Write(floats.Count);
                for (int i = 0; i < floats.Count; i++)
                {
                    writer.Write(floats[i]);
                    writer.Write((ushort)(16 * i));
                }
            }

            // One pixel shader per pass.
            writer.Write(effect.PassNames.Count);
            for (int pass = 0; pass < effect.PassNames.Count; pass++)
            {
                byte[] glsl = Encoding.ASCII.GetBytes(effect.Glsl(pass));
                writer.Write(false);
                writer.Write(glsl.Length);
                writer.Write(glsl);
                writer.Write((byte)textures.Count);
                for (int i = 0; i < textures.Count; i++)
                {
                    writer.Write((byte)0);
                    writer.Write((byte)(i + 1));
                    writer.Write((byte)(i + 1));
                    writer.Write(false);
                    writer.Write("ps_s" + (i + 1));
                    writer.Write((byte)textures[i]);
                }
                writer.Write((byte)(floats.Count > 0 ? 1 : 0));
                if (floats.Count > 0)
                {
                    writer.Write((byte)0);
                }
                writer.Write((byte)0);
            }

            // Parameters: a float is a 1x1 scalar starting at 0, a texture an object.
            writer.Write(effect.Parameters.Count);
            for (int i = 0; i < effect.Parameters.Count; i++)
            {
                bool texture = effect.IsTexture[i];
                writer.Write((byte)(texture ? 3 : 0));
                writer.Write((byte)(texture ? 7 : 3));
                writer.Write(effect.Parameters[i]);
                writer.Write("");
                writer.Write(0);
                writer.Write((byte)(texture ? 0 : 1));
                writer.Write((byte)(texture ? 0 : 1));
                writer.Write(0);
                writer.Write(0);
                if (!texture)
                {
                    writer.Write(0f);
                }
            }

            // One technique; pass i has no vertex shader (SpriteBatch's stays bound) and pixel shader i.
            writer.Write(1);
            writer.Write(effect.Name);
            writer.Write(0);
            writer.Write(effect.PassNames.Count);
            for (int pass = 0; pass < effect.PassNames.Count; pass++)
            {
                writer.Write(effect.PassNames[pass]);
                writer.Write(0);
                writer.Write(-1);
                writer.Write(pass);
                writer.Write(false);
                writer.Write(false);
                writer.Write(false);
            }

            writer.Write(0x5846474D);
            return stream.ToArray();
        }

        /// <summary>
        /// The .xnb container for DesktopGL, uncompressed, holding the blob for EffectReader.
        /// </summary>
        static byte[] Xnb(byte[] mgfx)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body);
            writer.Write7BitEncodedInt(1);
            writer.Write("Microsoft.Xna.Framework.Content.EffectReader");
            writer.Write(0);
            writer.Write7BitEncodedInt(0);
            writer.Write7BitEncodedInt(1);
            writer.Write(mgfx.Length);
            writer.Write(mgfx);

            MemoryStream file = new MemoryStream();
            BinaryWriter header = new BinaryWriter(file);
            header.Write(Encoding.ASCII.GetBytes("XNBd"));
            header.Write((byte)5);
            header.Write((byte)0);
            header.Write(10 + (int)body.Length);
            header.Write(body.ToArray());
            return file.ToArray();
        }

        /// <summary>
        /// FNV-1a hash of the effect's name and all its shaders' text.
        /// </summary>
        static int Key(EffectSource effect)
        {
            StringBuilder text = new StringBuilder(effect.Name);
            for (int pass = 0; pass < effect.PassNames.Count; pass++)
            {
                text.Append(effect.PassNames[pass]).Append(effect.Glsl(pass));
            }
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(text.ToString()))
            {
                hash = (hash ^ b) * 16777619;
            }
            return (int)hash;
        }
    }
}
