// Stands in for MonoGame's effect compiler (the .fx build through the Windows shader compiler): it
// writes the canvas effect, GLSL shaders in an OpenGL MGFX effect, as an XNB for EffectReader.
using System;
using System.IO;
using System.Text;

namespace CanvasEffectWriter
{
    /// <summary>
    /// Writes Effects/Canvas.xnb to the path given as the only argument.
    /// </summary>
    public static class Program
    {
        private const int mGroups = 64;

        /// <summary>
        /// Registers (vec4) of the one constant buffer: 64 transforms, 64 colours, then world, view
        /// and projection. A matrix takes four registers; register k holds column k of the XNA
        /// matrix, so a row vector is transformed by dotting it with each.
        /// </summary>
        private const int mColorsRegister = mGroups * 4;
        private const int mWorldRegister = mColorsRegister + mGroups;
        private const int mRegisters = mWorldRegister + 12;

        private static readonly string mVertexShader = $$"""
            uniform vec4 vs_uniforms_vec4[{{mRegisters}}];
            uniform vec4 posFixup;
            attribute vec4 vs_v0;
            attribute vec4 vs_v1;
            attribute vec4 vs_v2;
            varying vec4 vColor;

            vec4 transform(vec4 v, int k)
            {
                return vec4(dot(v, vs_uniforms_vec4[k]), dot(v, vs_uniforms_vec4[k + 1]),
                    dot(v, vs_uniforms_vec4[k + 2]), dot(v, vs_uniforms_vec4[k + 3]));
            }

            void main()
            {
                int group = int(vs_v2.x + 0.5);
                vec4 position = transform(vs_v0, group * 4);
                position = transform(position, {{mWorldRegister}});
                position = transform(position, {{mWorldRegister + 4}});
                gl_Position = transform(position, {{mWorldRegister + 8}});
                vColor = vs_v1 * vs_uniforms_vec4[{{mColorsRegister}} + group];
                gl_Position.y = gl_Position.y * posFixup.y;
                gl_Position.xy += posFixup.zw * gl_Position.ww;
                gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
            }
            """;

        private static readonly string mFragmentShader = """
            #ifdef GL_ES
            precision mediump float;
            #endif
            varying vec4 vColor;

            void main()
            {
                // Premultiplied by alpha, as CanvasRenderSystem's BlendState.AlphaBlend takes it.
                gl_FragColor = vec4(vColor.rgb * vColor.a, vColor.a);
            }
            """;

        public static void Main(string[] args)
        {
            var effect = new MemoryStream();
            using (var w = new BinaryWriter(effect, Encoding.UTF8, true))
            {
                WriteEffect(w);
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(args[0])));
            using (var w = new BinaryWriter(File.Create(args[0])))
            {
                const string reader = "Microsoft.Xna.Framework.Content.EffectReader";
                w.Write(Encoding.ASCII.GetBytes("XNBd"));
                w.Write((byte)5);
                w.Write((byte)1);
                // Header (10 bytes), one reader, no shared resources, the object: reader 1, length, bytes.
                w.Write(10 + 1 + Encoding.UTF8.GetByteCount(reader) + 1 + 4 + 1 + 1 + 4 + (int)effect.Length);
                w.Write((byte)1);
                w.Write(reader);
                w.Write(0);
                w.Write((byte)0);
                w.Write((byte)1);
                w.Write((int)effect.Length);
                w.Write(effect.ToArray());
            }
        }

        /// <summary>
        /// The MGFX layout MonoGame 3.8.6 reads, version 10, OpenGL profile.
        /// </summary>
        private static void WriteEffect(BinaryWriter w)
        {
            w.Write(Encoding.ASCII.GetBytes("MGFX"));
            w.Write((byte)10);
            w.Write((byte)0);
            w.Write(Key(mVertexShader + mFragmentShader));

            // One constant buffer, named as the uniform it is uploaded to.
            string[] names = { "lore_Transforms", "lore_Colors", "lore_World", "lore_View", "lore_Projection" };
            int[] registers = { 0, mColorsRegister, mWorldRegister, mWorldRegister + 4, mWorldRegister + 8 };
            w.Write(1);
            w.Write("vs_uniforms_vec4");
            w.Write((short)(mRegisters * 16));
            w.Write(names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                w.Write(i);
                w.Write((ushort)(registers[i] * 16));
            }

            // Shaders: the vertex shader reads buffer 0 and the PathVertex inputs.
            w.Write(2);
            WriteShader(w, true, mVertexShader);
            w.Write((byte)1);
            w.Write((byte)0);
            w.Write((byte)3);
            WriteAttribute(w, "vs_v0", 0);
            WriteAttribute(w, "vs_v1", 1);
            WriteAttribute(w, "vs_v2", 2);
            WriteShader(w, false, mFragmentShader);
            w.Write((byte)0);
            w.Write((byte)0);

            // Parameters, in the order the constant buffer lists them.
            w.Write(names.Length);
            WriteParameter(w, 2, names[0], 4, mGroups);
            WriteParameter(w, 1, names[1], 1, mGroups);
            WriteParameter(w, 2, names[2], 4, 0);
            WriteParameter(w, 2, names[3], 4, 0);
            WriteParameter(w, 2, names[4], 4, 0);

            // One technique with one pass and no render states.
            w.Write(1);
            w.Write("Canvas");
            w.Write(0);
            w.Write(1);
            w.Write("P0");
            w.Write(0);
            w.Write(0);
            w.Write(1);
            w.Write(false);
            w.Write(false);
            w.Write(false);

            w.Write(Encoding.ASCII.GetBytes("MGFX"));
        }

        /// <summary>
        /// Writes the shader's kind and text and its sampler count (none).
        /// </summary>
        private static void WriteShader(BinaryWriter w, bool vertex, string glsl)
        {
            var bytes = Encoding.UTF8.GetBytes(glsl.Replace("\r\n", "\n"));
            w.Write(vertex);
            w.Write(bytes.Length);
            w.Write(bytes);
            w.Write((byte)0);
        }

        private static void WriteAttribute(BinaryWriter w, string name, byte usage)
        {
            w.Write(name);
            w.Write(usage);
            w.Write((byte)0);
            w.Write((short)0);
        }

        /// <summary>
        /// A float parameter of class Vector (1, one row) or Matrix (2, four rows) with four
        /// columns; an array lists its elements, each a leaf with zero defaults.
        /// </summary>
        private static void WriteParameter(BinaryWriter w, byte kind, string name, byte rows, int elements)
        {
            w.Write(kind);
            w.Write((byte)3);
            w.Write(name);
            w.Write("");
            w.Write(0);
            w.Write(rows);
            w.Write((byte)4);
            w.Write(elements);
            for (int i = 0; i < elements; i++)
            {
                WriteParameter(w, kind, "", rows, 0);
            }
            w.Write(0);
            if (elements == 0)
            {
                for (int i = 0; i < rows * 4; i++)
                {
                    w.Write(0f);
                }
            }
        }

        /// <summary>
        /// MonoGame shares loaded effects by this key, so it follows the shader text (FNV-1a).
        /// </summary>
        private static int Key(string text)
        {
            uint hash = 2166136261;
            foreach (char c in text)
            {
                hash = (hash ^ c) * 16777619;
            }
            return (int)hash;
        }
    }
}
